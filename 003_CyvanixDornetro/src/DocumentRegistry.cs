/*
 * Holds the outcome of one registry load: the Result, the item links and any errors. Items is
 * created empty so callers can add to it or search it without a null check, while Errors stays
 * null until a reader fills it. ToString dumps the Result and, for each item, its Id, Name,
 * LastUpdated and Version in an indented brace layout with CRLF line ends.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// ドキュメントレジストリ
    /// </summary>
    public class DocumentRegistry
    {
        #region <Property />

        /// <summary>
        /// 取得結果
        /// </summary>
        public DocumentRegistryResult Result {get; set;}

        /// <summary>
        /// アイテムリスト
        /// </summary>
        public List<DocumentLink> Items {get; set;}

        /// <summary>
        /// エラーリスト
        /// </summary>
        public List<DocumentError> Errors {get; set;}


        #endregion

        #region <CreateInstance />

        /// <summary>
        /// インスタンスを生成します．
        /// </summary>
        public DocumentRegistry()
        {
            // Only Items is created here; Errors starts as null and Result at the enum's default.
            Items = new List<DocumentLink>();
        }

        #endregion

        /// <summary>
        /// オブジェクトの内容を文字列化して返します．
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Result = {0}\r\n", Result);

            // Items can be set to null through the property, and then only the Result line is
            // printed.
            if(Items != null){
                sb.Append("Items = {\r\n");
                foreach(DocumentLink item in Items){
                    sb.Append("\tItem = {\r\n");
                    sb.AppendFormat("\t\tId = {0}\r\n", item.Id);
                    sb.AppendFormat("\t\tName = {0}\r\n", item.Name);
                    sb.AppendFormat("\t\tLastUpdated = {0}\r\n", item.LastUpdated);
                    sb.AppendFormat("\t\tVersion = {0}\r\n", item.Version);
                    sb.Append("\t},\r\n");
                }
                sb.Append("}");
            }
            return sb.ToString();
        }

    }


}
