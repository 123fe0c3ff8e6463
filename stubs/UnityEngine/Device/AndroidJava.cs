// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaException: there is no Java VM here, so calls into Java throw.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        internal AndroidJavaObject(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { throw NoJava(methodName); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NoJava(methodName); }
        /// <summary>
        /// Does nothing; Unity on Android releases the Java reference here.
        /// </summary>
        public void Dispose() { }

        Exception NoJava(string methodName)
        {
            return new AndroidJavaException(className + "." + methodName + ": AndroidJavaObject is only available on Android");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
