using System;

namespace IBM.Data.Tools.db2vc2cs.UDF
{
    /// <summary>
    /// Message catalog file and message ids of the extension wizard.
    /// </summary>
    internal static class Trace_Constants
    {
        internal static readonly string MSG_CATALOG_File = ServerCatalogAccessor.DecodeString(string.Empty, 7);
        internal const int MSG_UDF_Wizard = 100;
        internal const int MSG_Generate_Extension = 101;
    }
}
