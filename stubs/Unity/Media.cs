// Stand-in for Unity's assets, animation, audio, microphone and WWW (UnityEngine). Resources gives
// blank placeholders named after the path; WWW does real HTTP; GetAudioClip decodes MP3 with NLayer;
// the microphone is a device stand-in that records a tone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width = 8, height = 8;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot arguments are ignored, while Unity uses them to cut and anchor the
        /// sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Always returns a fresh blank asset, even for a path with nothing behind it. Unity's
            // Resources.Load returns null when no asset exists at the path.
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return asset;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Plays nothing aloud; it keeps the clip and whether it is still playing by the clock.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float until = -1;
        public bool isPlaying => Time.time < until;
        public void Play() => until = Time.time + (clip ? clip.length : 0f);
        public void Stop() => until = -1;
        /// <summary>
        /// Plays nothing and ignores both arguments, whereas Unity plays the clip once at the given
        /// volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    /// <summary>Device stand-in: the clip holds a 440 Hz tone for its whole length.</summary>
    public static class Microphone
    {
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            float[] tone = new float[lengthSec * frequency];
            for (int i = 0; i < tone.Length; i++) tone[i] = 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / frequency);
            clip.SetData(tone, 0);
            return clip;
        }
        public static void End(string deviceName) { }
    }

    public class WWWForm { }

    /// <summary>Real HTTP: GET, or POST when postData is given, with the given headers.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool finished;
        byte[] body = new byte[0];
        public string url { get; }
        public string error { get; private set; }
        public bool isDone => finished;
        public byte[] bytes => body;
        public string text => System.Text.Encoding.UTF8.GetString(body);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (var h in headers ?? new Dictionary<string, string>()) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await http.SendAsync(request);
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                finished = true;
            });
        }

        /// <summary>Always a texture: a PNG's own size, else 8 by 8.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D { name = Path.GetFileNameWithoutExtension(url) };
                if (body.Length > 24 && body[1] == 'P' && body[2] == 'N' && body[3] == 'G')
                {
                    tex.width = (body[16] << 24) | (body[17] << 16) | (body[18] << 8) | body[19];
                    tex.height = (body[20] << 24) | (body[21] << 16) | (body[22] << 8) | body[23];
                }
                return tex;
            }
        }

        /// <summary>Decodes the downloaded MP3 into a clip.</summary>
        public AudioClip GetAudioClip()
        {
            using var mp3 = new NLayer.MpegFile(new MemoryStream(body));
            var samples = new List<float>();
            float[] buffer = new float[4096];
            int read;
            while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                for (int i = 0; i < read; i++) samples.Add(buffer[i]);
            AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(url), samples.Count / mp3.Channels, mp3.Channels, mp3.SampleRate, false);
            clip.SetData(samples.ToArray(), 0);
            return clip;
        }

        /// <summary>
        /// Does nothing, so a running request still completes. Unity's Dispose aborts an unfinished
        /// download.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
    }
}

namespace UnityEngine.Networking
{
}
