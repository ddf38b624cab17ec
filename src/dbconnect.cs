namespace initconnect
{
    /// <summary>Named by dashdetails.Top100andClientopening.cs (using IC = initconnect.dbconnect;), which calls no member of it.</summary>
    public static class dbconnect
    {
    }
}
