/*
 * Loads localized strings through CNLS and reports whether the result differs from a reference
 * string captured when the helper was built. The constructor loads that reference once into
 * defValue. Each DoLoadString call then loads the requested id and compares it against the
 * reference by value. Entry and exit of both methods are timed by two static PerfTracer objects
 * that all instances share.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using IBM.Data.Tools.db2vutlx;

namespace IBM.Data.Tools.db2vc2cs
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("85519b5e-a21a-40a2-a339-ab46060ec106")]
    [ProgId("IBM.db2vc2cs.LoadStringHelper.2")]
    public class LoadStringHelper : ILoadStringHelper
    {
         /// <summary>
         /// The reference load runs between entry and exit of the constructor tracer, trace id 10.
         /// </summary>
         public LoadStringHelper() 
        {
           tmPerfCtor_.miFunctionEntry(
                  ServerCatalogAccessor.DecodeString(string.Empty,3)
                  , LoadStringHelper.COMPID_PROP,
                  1, LoadStringHelper.COMPID, 10);
          /* Retrieve the known version of default string    */
          defValue =  IBM.Data.Tools.Utilities.Common.CNLS.loadString(
                     ServerCatalogAccessor.DecodeString(string.Empty, 3) ); 
          tmPerfCtor_.miFunctionExit(10, 0);

        }
        /// <summary>
        /// Loads a localized string.
        /// </summary>
        /// <returns> true when the loaded string differs from the default string
        /// </returns>
        public bool DoLoadString(String stringId
                                    ,out String loadedString)
        {
          tmPerfLoad_.miFunctionEntry(ServerCatalogAccessor.DecodeString(string.Empty,2)
                                 ,LoadStringHelper.COMPID_PROP, 1
                                 ,LoadStringHelper.COMPID, 20);
          loadedString = String.Empty;
          loadedString =  IBM.Data.Tools.Utilities.Common.CNLS.loadString(stringId);

          tmPerfLoad_.miFunctionExit(20, 0);
          // String != compares by value, so a loaded string equal to defValue reports false even
          // though loadedString still holds the loaded text.
          return loadedString != defValue;
        }
        /// <summary>
        /// Creates the two shared tracers before any instance constructor can call miFunctionEntry
        /// on them.
        /// </summary>
        static LoadStringHelper()
        {
          COMPID = ServerCatalogAccessor.DecodeString(string.Empty, 9);
          COMPID_PROP = db2vutlx.PerfTracer.Component.Tools;
          tmPerfCtor_ = new db2vutlx.PerfTracer();
          tmPerfLoad_ = new db2vutlx.PerfTracer();
        }
        private static String COMPID;
        private static db2vutlx.PerfTracer.Component COMPID_PROP;
        private static db2vutlx.PerfTracer tmPerfCtor_, tmPerfLoad_;
        private string defValue; 
    }
}
