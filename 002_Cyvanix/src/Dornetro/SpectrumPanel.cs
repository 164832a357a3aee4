using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using FRS = Cyvanix.Dornetro;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// スペクトラムパネル。
	/// </summary>
	public class SpectrumPanel : MonoBehaviour
	{
		/// <summary>
		/// プレイヤー。
		/// </summary>
		public UniversalMediaPlayer Player;

		/// <summary>
		/// スライダーの雛形。
		/// </summary>
		public Slider SliderPrefab;

		/// <summary>
		/// スライダーのリスト。
		/// </summary>
		private List<Slider> sliders;

		/// <summary>
		/// イメージのリスト。
		/// </summary>
		private List<UnityEngine.UI.Image> images;

		/// <summary>
		/// 振幅比（倍率）。
		/// </summary>
		public float Amplitude = 2;

		/// <summary>
		/// サンプル数。
		/// </summary>
		/// <remarks>
		/// 2の累乗数。最小64。最大1024。
		/// </remarks>
		public int Samples = 128;

		/// <summary>
		/// 表示サンプル数。最小0。最大1024。
		/// </summary>
		public int DisplaySamples = 64;

		/// <summary>
		/// 残り具合（倍率）。
		/// </summary>
		public float Sustain = 0.6f;

		/// <summary>
		/// チャンネル。
		/// </summary>
		public int Channel;

		/// <summary>
		/// 周波数を下げる。
		/// </summary>
		public int FrequencyDivider = 8;

		/// <summary>
		/// 更新カウンタ。
		/// </summary>
		private int updateCount;

		/// <summary>
		/// ソースサンプルのリスト。
		/// </summary>
		private float[] sourceSamples;

		/// <summary>
		/// サンプルのリスト。
		/// </summary>
		private float[] samples;

		/// <summary>
		/// スライダーの色のリスト。
		/// </summary>
		public List<Color> Colors = new List<Color> { Color.blue, Color.green, Color.yellow, Color.red };

		/// <summary>
		/// リセットする。
		/// </summary>
		public void Reset()
		{
			// Only the displayed range is zeroed; samples beyond DisplaySamples keep their values.
			for(int i = Mathf.Min(Samples, DisplaySamples), j = 0; j < i; j++)
			{
				samples[j] = sourceSamples[j] = 0;
			}
			updateCount = 0;
		}

		/// <summary>
		/// 開始したときに発生する。
		/// </summary>
		void Start ()
		{
			// Samples is rounded up to a power of two in the range 64 to 1024; for example, 100
			// becomes 128.
			Samples = Mathf.NextPowerOfTwo(Mathf.Clamp(Samples, 64, 1024));
			DisplaySamples = Mathf.Clamp(DisplaySamples, 0, 1024);

			samples = new float[Samples];
			sourceSamples = new float[Samples];

			sliders = new List<Slider>(DisplaySamples);
			images = new List<UnityEngine.UI.Image>(DisplaySamples);

			for (int i = 0; i < DisplaySamples; i++)
			{
				var slider = Instantiate(SliderPrefab);
				slider.transform.SetParent(transform);
				slider.transform.localPosition = Vector3.zero;
				slider.transform.localScale = Vector3.one;
				slider.value = 0;
				sliders.Add(slider);
				// This expects the prefab to follow the standard UI Slider layout, with a "Fill
				// Area/Fill" child holding an Image.
				images.Add(slider.transform.FindChild("Fill Area/Fill").GetComponent<UnityEngine.UI.Image>());
			}
		}

		/// <summary>
		/// 更新したとき。
		/// </summary>
		private void FixedUpdate()
		{
			// Spectrum data is sampled every FrequencyDivider fixed steps; the counter goes below
			// zero first, so the first step samples immediately.
			if(--updateCount <= 0)
			{
				updateCount = FrequencyDivider;

				var player = Player.CurrentPlayer;
				if (player != null)
				{
					var len = Mathf.Min(Samples, DisplaySamples);
					if (player.State == MediaPlayerState.Playing)
					{
						player.GetSpectrumData(sourceSamples, Channel);
						for (int i = 0; i < len; i++)
						{
							// The larger of the held value and the new value is kept, which gives
							// fast attack and slow decay; the loop below decays it by Sustain.
							samples[i] = Mathf.Max(samples[i], sourceSamples[i]);
						}
					}
					for (int i = 0; i < len; i++)
					{
						samples[i] *= Sustain;
					}
				}
			}
		}

		/// <summary>
		/// 更新したとき。
		/// </summary>
		private void Update()
		{
			var player = Player.CurrentPlayer;
			if (player != null)
			{
				var len = Mathf.Min(Samples, DisplaySamples);
				for (int i = 0; i < len; i++)
				{
					var value = samples[i] * Amplitude;
					sliders[i].value = value;
					images[i].color = EvaluateColor(value);
				}
			}
		}

		/// <summary>
		/// 色を評価する。
		/// </summary>
		/// <param name="value">評価する値。</param>
		/// <returns>色。</returns>
		private Color EvaluateColor(float value)
		{
			if (Colors.Count <= 0)
				return Color.white;

			if (Colors.Count == 1)
				return Colors[0];

			// The value is scaled by the number of colours and the lerp runs between neighbouring
			// colours. With 4 colours, a value of 0.6 gives v = 2.4, so it is 40 % of the way from
			// yellow to red. A value of 1 or more saturates at the last colour.
			var v = value * Colors.Count;
			var index = Mathf.Clamp(Mathf.FloorToInt(v), 0, Colors.Count - 1);
			v -= index;
			var color1 = Colors[index];
			var color2 = Colors[Mathf.Min(index + 1, Colors.Count - 1)];
			return Color.Lerp(color1, color2, v);
		}

	}
}
