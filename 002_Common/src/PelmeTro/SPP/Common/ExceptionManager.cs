/*
 * LogException records nothing; it rethrows the given exception to the caller.
 */
using System;


namespace PelmeTro.SPP.Common
{
    public static class ExceptionManager
    {
        public static void LogException(System.Exception ex)
        {
            throw ex;
        }
    }
}
