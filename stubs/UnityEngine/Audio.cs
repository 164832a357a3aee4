// Stand-in for the Unity engine (UnityEngine audio): AudioClip holds real interleaved float samples (also read
// from WAV files); AudioSource plays by advancing its time with the game time (no sound is made), and its
// spectrum data is computed from the playing clip's samples.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed partial class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        /// <summary>
        /// Always DecompressOnLoad in this stub; in Unity it follows the clip's import settings.
        /// </summary>
        public AudioClipLoadType loadType { get { return AudioClipLoadType.DecompressOnLoad; } }

        /// <summary>
        /// The stream flag is ignored and no argument is checked, so samples are always held in
        /// memory here. Unity streams a clip created with stream set, and it rejects a length,
        /// channel count or frequency below one.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        // Copies interleaved samples starting at the sample frame offsetSamples; false past the end.
        public bool GetData(float[] data, int offsetSamples)
        {
            var start = offsetSamples * channels;
            if (start < 0 || start >= this.data.Length)
            {
                return false;
            }
            // A read that runs past the end stops there and leaves the rest of data unchanged.
            // Unity instead wraps around and goes on from the start of the clip.
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            var start = offsetSamples * channels;
            if (start < 0 || start >= this.data.Length)
            {
                return false;
            }
            // A write that runs past the end stops there, and the rest of data is dropped. Unity
            // instead wraps around and writes the rest from the start of the clip.
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        // The clip of a RIFF/WAVE file (PCM 8/16/24/32-bit or 32-bit float); null when the bytes are not one.
        internal static AudioClip FromWav(string name, byte[] bytes)
        {
            try
            {
                var r = new BinaryReader(new MemoryStream(bytes));
                if (new string(r.ReadChars(4)) != "RIFF" || r.ReadInt32() < 0 || new string(r.ReadChars(4)) != "WAVE")
                {
                    return null;
                }
                int format = 0, ch = 0, rate = 0, bits = 0;
                while (r.BaseStream.Position + 8 <= bytes.Length)
                {
                    var id = new string(r.ReadChars(4));
                    var size = r.ReadInt32();
                    var next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadInt16();
                        ch = r.ReadInt16();
                        rate = r.ReadInt32();
                        r.ReadInt32();
                        r.ReadInt16();
                        bits = r.ReadInt16();
                    }
                    else if (id == "data" && ch > 0)
                    {
                        var width = bits / 8;
                        size = (int)Math.Min(size, bytes.Length - r.BaseStream.Position);
                        var clip = Create(name, size / width / ch, ch, rate, false);
                        for (var i = 0; i < clip.data.Length; i++)
                        {
                            var at = (int)r.BaseStream.Position + i * width;
                            clip.data[i] = format == 3 ? BitConverter.ToSingle(bytes, at)
                                : width == 1 ? (bytes[at] - 128) / 128f
                                : width == 2 ? BitConverter.ToInt16(bytes, at) / 32768f
                                : width == 3 ? ((bytes[at] << 8 | bytes[at + 1] << 16 | bytes[at + 2] << 24) >> 8) / 8388608f
                                : BitConverter.ToInt32(bytes, at) / 2147483648f;
                        }
                        return clip;
                    }
                    r.BaseStream.Position = next;
                }
            }
            catch (EndOfStreamException)
            {
            }
            return null;
        }
    }

    public sealed partial class AudioSource : Behaviour
    {
        AudioClip _clip;
        float position, syncTime;
        bool playing, paused;

        public bool playOnAwake = true;

        public AudioClip clip
        {
            get { return _clip; }
            set { Stop(); _clip = value; }
        }

        // Brings the play position up to the current game time; the end of the clip stops it.
        void Sync()
        {
            if (playing && !paused)
            {
                position += Time.time - syncTime;
                if (_clip == null || position >= _clip.length)
                {
                    playing = false;
                    position = 0f;
                }
            }
            syncTime = Time.time;
        }

        public bool isPlaying { get { Sync(); return playing && !paused; } }

        public float time
        {
            get { Sync(); return position; }
            set { Sync(); position = _clip != null ? Mathf.Clamp(value, 0f, _clip.length) : 0f; }
        }

        public int timeSamples
        {
            get { return _clip != null ? Mathf.Min((int)(time * _clip.frequency), Mathf.Max(0, _clip.samples - 1)) : 0; }
            set { time = _clip != null && _clip.frequency > 0 ? (float)value / _clip.frequency : 0f; }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            Sync();
            if (!paused)
            {
                position = 0f;
            }
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            Sync();
            paused = playing;
        }

        public void UnPause()
        {
            Sync();
            paused = false;
        }

        public void Stop()
        {
            playing = paused = false;
            position = 0f;
        }

        // The channel's samples ending at the play position (zeros outside the clip or when nothing plays).
        float[] Window(int count, int channel)
        {
            var result = new float[count];
            if (!isPlaying || channel < 0 || channel >= _clip.channels)
            {
                return result;
            }
            var end = timeSamples;
            var have = Math.Min(count, end);
            var block = new float[have * _clip.channels];
            _clip.GetData(block, end - have);
            for (var i = 0; i < have; i++)
            {
                result[count - have + i] = block[i * _clip.channels + channel];
            }
            return result;
        }

        // Magnitudes of a radix-2 FFT over the last 2n samples, windowed; samples.Length (n) a power of two.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // The length of samples is not checked in this stub. Unity rejects a length that is
            // not a power of two from 64 to 8192.
            var n = samples.Length * 2;
            var re = Window(n, channel);
            var im = new float[n];
            for (var i = 0; i < n; i++)
            {
                var x = (float)i / (n - 1);
                re[i] *= window == FFTWindow.Triangle ? 1f - Math.Abs(2f * x - 1f)
                    : window == FFTWindow.Hamming ? 0.54f - 0.46f * Mathf.Cos(2f * Mathf.PI * x)
                    : window == FFTWindow.Hanning ? 0.5f - 0.5f * Mathf.Cos(2f * Mathf.PI * x)
                    : window == FFTWindow.Blackman ? 0.42f - 0.5f * Mathf.Cos(2f * Mathf.PI * x) + 0.08f * Mathf.Cos(4f * Mathf.PI * x)
                    : window == FFTWindow.BlackmanHarris ? 0.35875f - 0.48829f * Mathf.Cos(2f * Mathf.PI * x) + 0.14128f * Mathf.Cos(4f * Mathf.PI * x) - 0.01168f * Mathf.Cos(6f * Mathf.PI * x)
                    : 1f;
            }
            for (int i = 1, j = 0; i < n; i++)
            {
                var bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    float t = re[i]; re[i] = re[j]; re[j] = t;
                }
            }
            for (var len = 2; len <= n; len <<= 1)
            {
                var a = -2.0 * Math.PI / len;
                for (var i = 0; i < n; i += len)
                {
                    for (var k = 0; k < len / 2; k++)
                    {
                        float wr = (float)Math.Cos(a * k), wi = (float)Math.Sin(a * k);
                        int p = i + k, q = p + len / 2;
                        float tr = re[q] * wr - im[q] * wi, ti = re[q] * wi + im[q] * wr;
                        re[q] = re[p] - tr;
                        im[q] = im[p] - ti;
                        re[p] += tr;
                        im[p] += ti;
                    }
                }
            }
            for (var k = 0; k < samples.Length; k++)
            {
                samples[k] = Mathf.Sqrt(re[k] * re[k] + im[k] * im[k]) / samples.Length;
            }
        }
    }
}
