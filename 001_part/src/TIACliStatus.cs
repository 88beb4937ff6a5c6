/*
 * Ends the process with a result code, first logging the TIAStatus summary as info for code 0 or
 * as an error otherwise, plus any extra result text.
 */
using System;
using Siemens.Engineering;

public static class TIACliStatus
{
    public static void exit( int result_code)
    {
        Logger.logDebug("Exiting with status: " + result_code);
        Environment.Exit(result_code);
    }

    public static void exitWithInfo(int result_code, string result_info="")
    {

        string returnInfo = "Result: " + TIAStatus.getInfo() + ". " + TIAStatus.getDetailedInfo();
        if (result_code == 0)
        {
            Logger.logInfo(returnInfo);
        }
        else
        {
            Logger.logError(returnInfo);
        }

        if ("" != result_info)
        {
            Logger.logInfo("Result info: " + result_info);
        }
        TIACliStatus.exit(result_code);
    }
}
