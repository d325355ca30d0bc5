// Stand-in for UnityEngine.SceneManagement, UnityEngine.Video and the Android Java bridge:
// LoadSceneAsync builds a scene registered with Engine at the next frame; a VideoPlayer keeps its
// play state (there is no decoder, so a clip never reaches its end); AndroidJavaClass/Object answer the calls
// the code makes with the values of a plain device.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadSceneAsync(sceneName);
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public void Prepare()
        {
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className)
        {
            m_ClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (m_ClassName == "java.util.Locale" && methodName == "getCountry")
            {
                string culture = System.Globalization.CultureInfo.CurrentCulture.Name;
                return (T) (object) (culture.Contains("-") ? culture.Substring(culture.LastIndexOf('-') + 1) : "");
            }

            throw new NotSupportedException(m_ClassName + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (m_ClassName == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T) (object) new AndroidJavaObject("java.util.Locale");
            }

            throw new NotSupportedException(m_ClassName + "." + methodName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
