namespace initconnect
{
    /// <summary>Named by dashdetails.15.cs (using IC = initconnect.dbconnect;), which calls no member of it.</summary>
    public static class dbconnect
    {
    }
}
