// Stand-in for Unity's UnityEngine.AndroidJavaObject (the engine is not here): answers Java calls as an Android 9 device
// with auto-rotation on, and gives default(T) to calls it does not know.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className)
        {
            _className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public void Call(string methodName, params object[] args)
        {
            Answer<object>(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(fieldName, new object[0]);
        }

        /// <summary>
        /// Dispose releases nothing in this stub, whereas Unity's Dispose frees the Java object
        /// reference it holds.
        /// </summary>
        public void Dispose()
        {
        }

        private T Answer<T>(string member, object[] args)
        {
            var call = _className + "." + member;
            object answer = null;
            switch (call)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    answer = new AndroidJavaObject("android.app.Activity");
                    break;
                case "android.app.Activity.getContentResolver":
                    answer = new AndroidJavaObject("android.content.ContentResolver");
                    break;
                case "android.provider.Settings$System.getInt":
                    answer = args.Length > 1 && "accelerometer_rotation".Equals(args[1]) ? 1 : 0;
                    break;
            }
            return answer is T ? (T)answer : default(T);
        }
    }
}
