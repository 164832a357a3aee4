/*
 * Static extension helpers for Unity code: running coroutines in or out of play mode, building
 * textures from colors and Image pixel data, null-guarded calls, component lookup, list swapping,
 * and sequence counting and pairing. Run steps a coroutine through Pass when the player is not
 * running, blocking on each yielded WWW until it finishes. The single-object _ overloads are the
 * shared null check behind the target-based _ forms and the non-extension Apply. ToKeyValuePairs
 * and ToDictionary chain, turning a flat sequence into pairs and then a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Threading;

namespace Cyvanix.Dornetro
{
    public static class DornetroHelper
    {
        /// <summary>
        /// In play mode Unity's scheduler drives the routine. Otherwise it runs to completion
        /// synchronously on the calling thread, polling each yielded WWW every millisecond until
        /// isDone, so the next step sees a finished download.
        /// </summary>
        public static void Run(this MonoBehaviour behaviour, IEnumerator routine)
        {
            if (Application.isPlaying)
            {
                behaviour.StartCoroutine(routine);
            }
            else
            {
                foreach (var i in Pass(routine))
                {
                    // Any other yielded value, such as null or a wait object, becomes null here
                    // and the routine advances at once.
                    var www = i as WWW;
                    while (www != null && !www.isDone)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Each MoveNext runs only when the consumer asks for the next item. The enumerator is
        /// consumed as it goes, so the result can be walked once.
        /// </summary>
        public static IEnumerable Pass(this IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
        }

        public static Texture2D ToTexture2D(this Color color)
        {
            Texture2D texture = new Texture2D(1, 1);
            // HideAndDontSave keeps the texture out of the hierarchy and scene saving, so the
            // caller must destroy it.
            texture.hideFlags = HideFlags.HideAndDontSave;
            texture.SetPixel(0, 0, color);
            texture.Apply();
            return texture;
        }

        public static Texture2D ToTexture2DDirect(this Image image)
        {
            Texture2D result = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false);
            result.hideFlags = HideFlags.HideAndDontSave;
            var colors = new Color32[image.Width * image.Height];
            // If GetDataRgba32 throws, only the format is logged, and the texture is still built
            // from whatever colors holds at that point.
            try
            {
                image.GetDataRgba32(colors);
            }
            catch (Exception)
            {
                Debug.LogErrorFormat("image format = {0}", image.Format);
            }
            result.SetPixels32(colors);
            result.Apply(true);
            return result;
        }

        /// <summary>
        /// gamma is passed to GetDataRgba32. Rows are written flipped because Unity counts texture
        /// rows from the bottom: with Height 4, image row 0 lands on texture row 3.
        /// </summary>
        public static Texture2D ToTexture2D(this Image image, float gamma, bool apply = true)
        {
            Texture2D result = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, true);
            result.hideFlags = HideFlags.HideAndDontSave;

            var colors = new Color32[image.Width * image.Height];
            image.GetDataRgba32(colors, gamma);
            var row = new Color[image.Width];
            for (var y = 0; y < image.Height; y++) {
                for (var x = 0; x < image.Width; x++) {
                    var ofs = y * image.Width + x;
                    // Byte channels become 0–1 floats, so 255 gives 1.0 and 128 gives about 0.502.
                    row[x] = new Color(colors[ofs].r / 255f, colors[ofs].g / 255f, colors[ofs].b / 255f, colors[ofs].a / 255f);
                }
                result.SetPixels(0, image.Height - y - 1, image.Width, 1, row);
            }
            // Passing false lets the caller make further pixel edits before a single upload.
            if (apply) {
                result.Apply(true);
            }

            return result;
        }

        public static Color ToColor(this Vector3 value)
        {
            // The three-argument Color constructor sets alpha to 1.
            return new Color(value.x, value.y, value.z);
        }

        public static Color ToColor(this Vector4 value)
        {
            return new Color(value.x, value.y, value.z, value.w);
        }

        /// <summary>
        /// Get-or-add. Unity's overloaded == also treats a destroyed component as null.
        /// </summary>
        public static T Component<T>(this GameObject gameObject) where T : Component
        {
            var result = gameObject.GetComponent<T>();
            if (result == null) {
                result = gameObject.AddComponent<T>();
            }
            return result;
        }

        /// <summary>
        /// リストの要素を入れ替えます。
        /// </summary>
        /// <typeparam name="T">リストの要素の型</typeparam>
        /// <param name="list">リスト</param>
        /// <param name="index1">入れ替えるインデックス 1</param>
        /// <param name="index2">入れ替えるインデックス 2</param>
        /// <returns>入れ替えられた場合にはtrue</returns>
        public static bool Swap<T>(this IList<T> list, int index1, int index2)
        {
            // An out-of-range index returns false and leaves the list untouched. Equal valid
            // indices swap an element with itself and return true.
            if (index1 < 0 || index1 >= list.Count) {
                return false;
            }
            if (index2 < 0 || index2 >= list.Count) {
                return false;
            }

            T temp = list[index1];
            list[index1] = list[index2];
            list[index2] = temp;
            return true;
        }

        /// <summary>
        /// For value types obj != null is always true, so the action always runs.
        /// </summary>
        public static void _<T>(this T obj, Action<T> action)
        {
            if (obj != null)
            {
                action(obj);
            }
        }
        public static void _<T>(this T obj, Action<T> action, Action elseAction)
        {
            if (obj != null)
            {
                action(obj);
            }
            else
            {
                elseAction();
            }
        }
        /// <summary>
        /// The forms called on a component about another object: the action runs on target when it
        /// is not null, otherwise elseAction runs.
        /// </summary>
        public static void _<T>(this object self, T target, Action<T> action)
        {
            // self only provides the extension syntax and is otherwise ignored.
            target._(action);
        }
        public static void _<T>(this object self, T target, Action<T> action, Action elseAction)
        {
            target._(action, elseAction);
        }
        public static void ForEach<T>(this T[] source, Action<T> action)
        {
            foreach (var i in source)
            {
                action(i);
            }
        }
        /// <summary>
        /// Returns the found component or null, and skips the action when it is missing. Unlike
        /// Component&lt;T&gt;, it never adds one.
        /// </summary>
        public static T Apply<T>(this GameObject obj, Action<T> action) where T : Component
        {
            var component = obj.GetComponent<T>();
            if (component != null)
            {
                action(component);
            }
            return component;
        }
        /// <summary>
        /// This overload has no this modifier, so it is called as DornetroHelper.Apply(obj,
        /// action). It returns obj for use inside expressions.
        /// </summary>
        public static T Apply<T>(T obj, Action<T> action) where T : class
        {
            obj._(action);
            return obj;
        }
        public static T Apply<T>(this Component obj, Action<T> action) where T : Component
        {
            var component = obj.GetComponent<T>();
            if (component != null)
            {
                action(component);
            }
            return component;
        }

        /// <summary>
        /// 文字列列挙を連結する
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Join(this IEnumerable<string> source)
        {
            // Strings are concatenated with no separator: {"a","b"} gives "ab", and an empty
            // source gives "".
            return source.Aggregate(new StringBuilder(), (a, i) => a.Append(i)).ToString();
        }
        public static TResult _<TSource, TResult>(this TSource obj, Func<TSource, TResult> func)
        {
            // A null obj yields default(TResult), for example null for a reference type or 0 for
            // int.
            return obj == null ? default(TResult) : func(obj);
        }
        public static TResult _<TSource, TResult>(this TSource obj, Func<TSource, TResult> func, TResult defaultValue)
        {
            return obj == null ? defaultValue : func(obj);
        }
        /// <summary>
        /// 引数がnullの場合、代替の値が返る
        /// </summary>
        /// <typeparam name="T">引数に指定されたオブジェクトの型</typeparam>
        /// <param name="obj">判定に使われるオブジェクト</param>
        /// <param name="defaultValue">null判定時返される値</param>
        /// <returns>引数がnullの場合、代替の値が返る</returns>
        public static T DefaultIfNull<T>(this T obj, T defaultValue)
        {
            return obj != null ? obj : defaultValue;
        }
        public static bool HasOne<T>(this IEnumerable<T> obj)
        {
            // Take(2) stops after two elements, so a long sequence is not fully enumerated. A
            // count of exactly 1 means a single element.
            return obj.Take(2).Count() == 1;
        }
        public static bool HasOneOrMore<T>(this IEnumerable<T> obj)
        {
            return obj.Any();
        }
        public static bool HasTwoOrMore<T>(this IEnumerable<T> obj)
        {
            // This is true as soon as a second element exists.
            return obj.Skip(1).Any();
        }
        /// <summary>
        /// 任意の型の列挙型2要素を、KeyValuePairに変換して列挙する
        /// </summary>
        /// <typeparam name="T">任意の型</typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<T, T>> ToKeyValuePairs<T>(this IEnumerable<T> source)
        {
            // Elements are consumed two at a time: {a,b,c} yields (a,b) and then (c,default). An
            // empty source yields nothing.
            var enumerator = source.GetEnumerator();
            for (;;)
            {
                T key = default(T);
                T value = default(T);
                if (enumerator.MoveNext())
                {
                    key = enumerator.Current;
                }
                else
                {
                    break;
                }
                // With no element left, an odd trailing key keeps default(T) as its value.
                if (enumerator.MoveNext())
                {
                    value = enumerator.Current;
                }

                yield return new KeyValuePair<T, T>(key, value);
            }
        }
        /// <summary>
        /// KeyValuePairの列挙型をDictionaryに変換する
        /// </summary>
        /// <typeparam name="T">任意の型</typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Dictionary<T, T> ToDictionary<T>(this IEnumerable<KeyValuePair<T, T>> source)
        {
            // This resolves to LINQ's two-selector ToDictionary. A duplicate key throws
            // ArgumentException, and so does a null key.
            return source.ToDictionary(i => i.Key, i => i.Value);
        }
    }
}
