/*
 * Declares two error-display calls, one with an attached exception.
 */
using System;

namespace PelmeTro.SPP.WebControls
{
    public interface IWebControl
    {
        void DisplayError(String errorMessage, Exception ex);
        void DisplayError(String errorMessage);
    }
}
