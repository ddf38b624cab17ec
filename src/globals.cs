namespace mgmtdashboard
{
    public static class globals
    {
        // both the .NET date format and the Oracle date mask of the queries
        public const string gsInputDateformat = "dd/MM/yyyy";
        // the marker that stack traces carry before a line number
        public const string gsLineNumber = ":line";
        public const string gsLdclasslib = "Error in mgmtdashboard: ";
        public const string gsSourceClass = "Source: dashdetails.";
        public const string gsLine = " Line: ";
        public const string gsclassErrlog = "mgmtdashboard.dashdetails";
        public const string gsLibName = "mgmtdashboard";
    }
}
