// Stand-in for the Android side of the device that Unity's JNI bridge reaches: the activity's files
// folder is Application.persistentDataPath and the external storage is its "sdcard" folder. Classes,
// methods and Java objects are handles to names; the calls the game makes answer with java.io.File
// objects and their absolute paths.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct jvalue { }

    public static class AndroidJNI
    {
        static readonly List<string> handles = new List<string> { "" };

        internal static IntPtr Handle(string name)
        {
            handles.Add(name);
            return new IntPtr(handles.Count - 1);
        }

        static string Name(IntPtr handle)
        {
            int i = handle.ToInt32();
            if (i <= 0 || i >= handles.Count) throw new ArgumentException("not a Java object or method");
            return handles[i];
        }

        public static IntPtr FindClass(string name) { return Handle("class:" + name); }

        public static IntPtr GetStaticMethodID(IntPtr cls, string name, string signature) { return Handle("method:" + name); }

        /// <summary>Environment.getExternalStorageDirectory(): the device's shared storage.</summary>
        public static IntPtr CallStaticObjectMethod(IntPtr cls, IntPtr method, jvalue[] args)
        {
            if (Name(cls) == "class:android/os/Environment" && Name(method) == "method:getExternalStorageDirectory")
                return Handle("file:" + Path.Combine(Application.persistentDataPath, "sdcard"));
            throw new InvalidOperationException("The device has no " + Name(method));
        }

        /// <summary>Context.getFilesDir() on the current activity: the app's own files folder.</summary>
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, jvalue[] args)
        {
            if (Name(obj) == "object:currentActivity" && Name(method) == "method:getFilesDir")
                return Handle("file:" + Application.persistentDataPath);
            throw new InvalidOperationException("The device has no " + Name(method));
        }

        /// <summary>File.getAbsolutePath().</summary>
        public static string CallStringMethod(IntPtr obj, IntPtr method, jvalue[] args)
        {
            string name = Name(obj);
            if (name.StartsWith("file:") && Name(method) == "method:getAbsolutePath") return name.Substring(5);
            throw new InvalidOperationException("The device has no " + Name(method));
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr cls, string name, string signature) { return AndroidJNI.Handle("method:" + name); }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly IntPtr raw;
        internal AndroidJavaObject(string name) { raw = AndroidJNI.Handle("object:" + name); }
        public IntPtr GetRawObject() { return raw; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        /// <summary>UnityPlayer.currentActivity is the only static field the game reads.</summary>
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            return (T)new AndroidJavaObject(fieldName);
        }
    }
}
