/*
 * Holds the current GUI color theme and a table from ThemeKey to Color. SetUp records the theme
 * and refills the table: Default leaves it empty, while Black fills it from hex strings through
 * FASUtility.HexToColor. Get reports whether a color is registered for the key and falls back to
 * white when it is not, so callers can keep their own color when it returns false. The Theme
 * setter only changes the field and does not rebuild the table.
 */
using System.Collections.Generic;
using UnityEngine;
using DEBUG = UnityEngine.Debug;

namespace Cyvanix.AppSteroid
{
    /// <summary>
    /// GUIの色を取得するクラス
    /// </summary>
    public class FASTheme
    {
        public enum Themes 
		{
			Default,
			Black
		}
		private static Themes theme; 
		public static Themes Theme
		{
			get { return theme; }
			set { theme = value; }
		}

		/// <summary>
		/// Values are grouped by hundreds for each screen area (header, tab, body, empty area,
		/// list, footer, message); None is -1 and never has a color.
		/// </summary>
		public enum ThemeKey
		{
			None = -1,
			HeaderBg = 0,
			HeaderIcon = 1,
            HeaderText = 2,
            HeaderKey = 3,
            HeaderLine = 4,

			TabBg = 100,
			TabText = 101,
			TabKey = 102,
			TabLine = 103,
			TabBadge = 104,

			BodyBg = 200,
			BodyButtonGroupBg = 201,
            BodyText = 202,
			BodyTextLight = 203,
            BodyLine = 204,
			BodyKey = 205,
			BodyFriend = 206,
			BodyLoadingImage = 207,

			EmptyAreaText = 300,
            EmptyAreaDotLine = 301,

			ListDammyIconBg = 400,
			ListDammyIconLine = 401,

			FootInputToolBg = 500,
			FootInputToolKey = 501,
			FootInputLine = 502,
			FootInputToolOff = 503,

			MessageMyBalloon = 600,
            MessageOtherBalloon = 601
        }

		/// <summary>
		/// Null until SetUp first runs; Get treats that the same as an unregistered key.
		/// </summary>
		private static Dictionary<ThemeKey, Color> dictionary;

        static FASTheme()
        {
        }

		public static void SetUp(Themes theme)
		{
			FASTheme.theme = theme;

			// The existing table is cleared and reused, so colors from the previous theme never
			// linger.
			if (dictionary != null) {
				dictionary.Clear ();
			} else {
				dictionary = new Dictionary<ThemeKey, Color> ();
			}

			// Default returns with an empty table, so every Get reports false and white.
			if (theme == Themes.Default) {
				// デフォルトでは色を登録しない
				// デフォルトのUIを使用する（UIカラーテーマが適用されている場合はテーマを適用する）
				return;
			}

			// Black registers every key except None and FootInputToolOff, so those two stay
			// unregistered, and each key is added once.
			if (theme == Themes.Black) {
                dictionary.Add (ThemeKey.HeaderBg, FASUtility.HexToColor("#000000"));
                dictionary.Add (ThemeKey.HeaderIcon, FASUtility.HexToColor("#E0E0E0"));
                // 唯一白文字
                dictionary.Add (ThemeKey.HeaderText, FASUtility.HexToColor("#F2F2F2"));
				dictionary.Add (ThemeKey.HeaderKey, FASUtility.HexToColor("#2CC216"));
				dictionary.Add (ThemeKey.HeaderLine, FASUtility.HexToColor("#383838"));

				dictionary.Add (ThemeKey.TabBg, FASUtility.HexToColor("#F3F3F3"));
                dictionary.Add (ThemeKey.TabText, FASUtility.HexToColor("#7D7D7D"));
				dictionary.Add (ThemeKey.TabKey, FASUtility.HexToColor("#2CC216"));
				dictionary.Add (ThemeKey.TabLine, FASUtility.HexToColor("#383838"));
				dictionary.Add (ThemeKey.TabBadge, FASUtility.HexToColor("#F3F3F3"));

				dictionary.Add (ThemeKey.BodyBg, FASUtility.HexToColor("#000000"));
				dictionary.Add (ThemeKey.BodyButtonGroupBg, FASUtility.HexToColor("#000000"));
                dictionary.Add (ThemeKey.BodyText, FASUtility.HexToColor("#BDBDB4"));
				dictionary.Add (ThemeKey.BodyTextLight, FASUtility.HexToColor("#AAA7A4"));
                dictionary.Add (ThemeKey.BodyLine, FASUtility.HexToColor("#383838"));
				dictionary.Add (ThemeKey.BodyKey, FASUtility.HexToColor("#2CC216"));
				dictionary.Add (ThemeKey.BodyFriend, FASUtility.HexToColor("#FCCB5D"));
				dictionary.Add (ThemeKey.BodyLoadingImage, FASUtility.HexToColor("#383838"));

				dictionary.Add (ThemeKey.EmptyAreaText, FASUtility.HexToColor("#AAA7A4"));
                dictionary.Add (ThemeKey.EmptyAreaDotLine, FASUtility.HexToColor("#9A9A8B"));

				dictionary.Add (ThemeKey.ListDammyIconBg, FASUtility.HexToColor("#EFE9E9"));
				dictionary.Add (ThemeKey.ListDammyIconLine, FASUtility.HexToColor("#CDC4C4"));

				dictionary.Add (ThemeKey.FootInputToolBg, FASUtility.HexToColor("#eff8f3"));
				dictionary.Add (ThemeKey.FootInputToolKey, FASUtility.HexToColor("#2CC216"));
				dictionary.Add (ThemeKey.FootInputLine, FASUtility.HexToColor("#2CC216"));

				dictionary.Add (ThemeKey.MessageMyBalloon, FASUtility.HexToColor("#EFF8F3"));
                dictionary.Add (ThemeKey.MessageOtherBalloon, FASUtility.HexToColor("#efdcaf"));
            }
		}

		public static bool Get(ThemeKey key, out Color color)
		{
			// Before SetUp, and for None, the result is false with white.
			if (dictionary == null || key == ThemeKey.None)
			{
				color = Color.white;
                return false;
			}

			// Each miss sets color to white, because an out parameter must be assigned on every
			// path.
			if (dictionary.ContainsKey(key))
			{
				color = dictionary[key];
                return true;
			}
			else
			{
				color = Color.white;
				return false;
			}
		}
    }
}
