using System;

namespace me_tabbed64
{
public class MyException
{
    // The text shown for an unexpected error.
    public static string DisplayMessage(Exception objError)
    {
        return "An unexpected error has occurred." + Environment.NewLine + Environment.NewLine + objError.ToString();
    }
}

}
