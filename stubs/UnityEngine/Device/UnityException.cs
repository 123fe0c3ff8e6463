// Stand-in for UnityEngine.UnityException, the exception engine calls throw.
using System;

namespace UnityEngine
{
    [Serializable]
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
    }
}
