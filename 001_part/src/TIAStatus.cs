/// <summary>
/// Provides a way to communicate and store status info.
/// </summary>
public static class TIAStatus
{
    /// <summary>
    /// -1 means "not set", and statusSet relies on it.
    /// </summary>
    private static int m_status = -1;

    /// <summary>
    /// Indexed directly by the status value in getInfo, so the order must match success = 0,
    /// failure = 1, unknown = 2. A new code needs both a constant and an entry here.
    /// </summary>
    private static string[] m_statusInfo =
    {
        "Success",
        "Failure",
        "Unknown"
    };

    private static string m_detailedInfo = "";

    public const int success = 0;
    public const int failure = 1;
    public const int unknown = 2;

    /// <summary>
    /// Retrieves the status value.
    /// </summary>
    /// <returns>The status value.</returns>
    public static int getStatus()
    {
        return m_status;
    }

    /// <summary>
    /// Checks if the status has ever been set.
    /// </summary>
    /// <returns>True if status set, else false.</returns>
    public static bool statusSet()
    {
        return m_status > -1;
    }

    /// <summary>
    /// Sets the status value. Throws exception if the value is outside known range.
    /// </summary>
    /// <param name="status">The new status.</param>
    public static void setStatus(int status)
    {
        // -1 passes this check, so a caller can return the status to "not set"; anything below -1
        // or above unknown throws.
        if (status < -1 || status > unknown)
        {
            throw new System.Exception("TIAStatus::set_status() - illegal value " + status);
        }
        m_status = status;
    }

    /// <summary>
    /// Retrieves a string with information on the status.
    /// </summary>
    /// <returns>A string with information on the status.</returns>
    public static string getInfo()
    {
        if (statusSet())
            return m_statusInfo[m_status];
        else
            return "Status not set.";
    }

    /// <summary>
    /// Sets a string containing additional information on the status.
    /// </summary>
    /// <param name="info">A string containing additional information.</param>
    public static void setDetailedInfo(string info)
    {
        // Null is stored as given.
        m_detailedInfo = info;
    }

    /// <summary>
    /// Sets the status value and a string containing additional information. Convenience function
    /// for calling setStatus and setDetailedInfo.
    /// </summary>
    public static void setStatusAndInfo(int status, string info)
    {
        // The status is set first, so an illegal value throws before the detailed info is changed.
        setStatus(status);
        setDetailedInfo(info);
    }

    /// <summary>
    /// Returns the string with detailed information on the status.
    /// </summary>
    public static string getDetailedInfo()
    {
        return m_detailedInfo;
    }
}
