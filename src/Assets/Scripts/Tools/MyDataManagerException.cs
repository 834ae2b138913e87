using System;

namespace Assets.Scripts.Tools
{
    public class MyDataManagerException : Exception
    {
        public MyDataManagerException(string message) : base(message)
        {
        }
    }
}
