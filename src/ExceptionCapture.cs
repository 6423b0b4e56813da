using System;
using System.Threading;

namespace SybeZa
{
    /// <summary>
    /// Exception filter: catches what a failed host call throws, lets fatal runtime errors pass.
    /// </summary>
    public static class ExceptionCapture
    {
        public static bool Catch(Exception ex)
        {
            return !(ex is OutOfMemoryException || ex is StackOverflowException || ex is ThreadAbortException);
        }
    }
}
