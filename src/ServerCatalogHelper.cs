/*
 * Keeps one process-wide catalog helper, created lazily by getInstance, that hands out catalog XML
 * and passes new catalog strings on to registered listeners. getCatalog reloads the master Model
 * on each call and returns its DOM as XML after decode. setCatalog decodes the given string and
 * passes it to every listener's catalogChanged without storing it. decode replaces the sequence
 * "&#x0D;&#x0A;" when it is followed by hex digits and a semicolon naming a control character,
 * such as "&#x0D;&#x0A;1F;", with a single newline. Each member records entry and exit on its own
 * static TraceFile.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using IBM.Data.Tools.VSCache;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// Provides a proxy for the VS data server explorer.  Eventually,
    /// this should be implemented in VS, not db2, and the
    /// data connection wizard would link with the VS OLE DLL
    /// in order to set the connection information.
    /// </summary>
    [Guid("6c3e205f-a520-4cde-9cee-1a2ec354c61c")]
    [ProgId("IBM.db2vc2cs.ServerCatalogHelper.2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ServerCatalogHelper: ICatalog
    {
        private static string traceSource = ServerCatalogAccessor.SOURCE;
        private static IBM.Data.Tools.db2vutlx.TraceFile.VersionType traceVersion =
            IBM.Data.Tools.db2vutlx.TraceFile.VersionType.PROD;
        /// <summary>
        /// The only shared instance; since the constructor is private, getInstance is the way to
        /// obtain one.
        /// </summary>
        private static ServerCatalogHelper instance;
        /// <summary>
        /// Set once in the constructor; getCatalog builds a fresh Model instead of reading this
        /// one.
        /// </summary>
        private Model xmlModel;
        /// <summary>
        /// One static TraceFile per member, shared by every instance, so each member's entry and
        /// exit go to its own trace object.
        /// </summary>
        private static IBM.Data.Tools.db2vutlx.TraceFile constructorTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        private static IBM.Data.Tools.db2vutlx.TraceFile addListenerTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        private static IBM.Data.Tools.db2vutlx.TraceFile removeListenerTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        private static IBM.Data.Tools.db2vutlx.TraceFile getCatalogTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        private static IBM.Data.Tools.db2vutlx.TraceFile setCatalogTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        private static IBM.Data.Tools.db2vutlx.TraceFile decodeTrace = new IBM.Data.Tools.db2vutlx.TraceFile();
        /// <summary>
        /// Registration order is notification order in setCatalog; a listener added twice is kept
        /// twice because Add does not check.
        /// </summary>
        private ArrayList listeners = new ArrayList();

        private ServerCatalogHelper()
        {
            int traceID = 10;
            constructorTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);
            // Set local model.
            xmlModel = Model.createMaster();

            // inhibit insignificant messages.
            constructorTrace.traceOff(traceID, 0);
        }

        public static ServerCatalogHelper getInstance()
        {
            // Created on the first call and reused afterwards, so the constructor's
            // Model.createMaster runs only once.
            if (instance == null) instance = new ServerCatalogHelper();
            return instance;
        }

        /// <summary>
        /// Adds the given catalog listener to the list.
        /// </summary>
        /// <param name="l">listener</param>
        public void addCatalogListener(ICatalogListener l)
        { 
            int traceID = 20;
            addListenerTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);

            listeners.Add(l); 
            
            // inhibit insignificant messages.
            addListenerTrace.traceOff(traceID, 0);
        }
        
        /// <summary>
        /// Removes the given catalog listener from list.
        /// (no action if not in list)
        /// </summary>
        /// <param name="l">listener</param>
        public void removeCatalogListener(ICatalogListener l)
        { 
            int traceID = 20;
            removeListenerTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);

            // ArrayList.Remove takes out only the first matching entry, so a listener added twice
            // stays registered once.
            listeners.Remove(l); 
            // so we can debug
            l = null;
            
            removeListenerTrace.traceOff(traceID, 0);
        }
    
        /// <summary>
        /// Returns the current catalog string.
        /// </summary>
        /// <returns>catalog</returns>
        public string getCatalog()
        {
            int traceID = 30;
            getCatalogTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);

            // Force refresh.  If we don't do this, the document isn't initialized
            // the first time around.
            Model model = Model.createMaster();

            // A missing model or DOM yields null rather than an empty string.
            if (model == null || model.DomInstance == null)
            {
                getCatalogTrace.traceOff(traceID, 0);
                return null;
            }

            string catalog = decode(model.DomInstance.OuterXml);

            getCatalogTrace.traceOff(traceID, 0);
            return catalog;
        }

        /// <summary>
        /// Sets the current catalog string.
        /// </summary>
        /// <param name="catalog">new catalog</param> 
        public void setCatalog(string catalog)
        {
            int traceID = 40;
            setCatalogTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);

            // Listeners receive the decoded text, not the raw argument.
            catalog = decode(catalog);

            // notify all listeners
            foreach (ICatalogListener l in listeners)
            {
                l.catalogChanged(catalog);
            }

            // inhibit insignificant messages.
            setCatalogTrace.traceOff(traceID, 0);
        }

        #region private methods

        /// Convert catalog string into its plain text form
        /// by performing special substitutions.
        private static string decode(string catalog)
        {
            const string DUMMY_TOKEN = "&#x0D;&#x0A;";
            int traceID = 60;
            decodeTrace.traceEnter(ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion, 1, traceSource, traceID);
            decodeTrace.traceResult(61, catalog);

            // catalog must be non-null because its Length is read here; an empty string skips the
            // loop and returns empty.
            System.Text.StringBuilder decoded = new System.Text.StringBuilder(catalog.Length);

            int posInCatalog = 0;
            int nextPos = 0;
            string unicode;
            System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
            System.Globalization.NumberStyles hex = System.Globalization.NumberStyles.HexNumber;
            int uNumber = 0;
            int startPos = 0;
            int endPos = 0;

            // Each pass copies text up to the next token, then reads hex digits right after it.
            // For "a&#x0D;&#x0A;1F;b", "1F" is 31, below 32 and not 9, 10 or 13, so the token,
            // digits and semicolon become "\n", giving "a\nb".
            while ((nextPos = catalog.IndexOf(DUMMY_TOKEN, posInCatalog)) != -1)
            { 
                decoded.Append(catalog, posInCatalog, nextPos - posInCatalog);
                startPos = nextPos + DUMMY_TOKEN.Length;
                endPos = startPos;
                while (endPos < catalog.Length && isHexChar(catalog[endPos]))
                {
                    endPos++;
                }
                // With no closing semicolon, or no digits at all (TryParse fails on the empty
                // string), the sequence stays as it is.
                if (endPos < catalog.Length && catalog[endPos] == ';')
                {
                    unicode = catalog.Substring(startPos, endPos - startPos);
                    uNumber = 0;
                    // Digits too many for an int make TryParse fail, and the values 9, 10 and 13
                    // and anything from 32 up are rejected; all of these fall through and keep the
                    // text.
                    if (int.TryParse(unicode, hex, formatProvider, out uNumber)
                        && uNumber < 32 && uNumber != 9 && uNumber != 10 && uNumber != 13)
                    {
                        decoded.Append("\n");
                        posInCatalog = endPos + 1;
                        continue;
                    }
                }
                // On rejection only the leading character is copied and the search resumes one
                // place later, so the rest of the sequence is copied on a later pass instead of
                // being matched again.
                decoded.Append(catalog[nextPos]);
                posInCatalog = nextPos + 1;
            }
            // Copies whatever follows the last token, or the whole string when none was found.
            if (posInCatalog < catalog.Length)
            {
                decoded.Append(catalog, posInCatalog, catalog.Length - posInCatalog);
            }
            string answer = decoded.ToString();
            decodeTrace.traceResult(68, answer);
            decodeTrace.traceOff(69, 0);

            return answer;
        }

        /// <summary>
        /// Accepts only ASCII hex digits, in either case.
        /// </summary>
        private static bool isHexChar(char inChar)
        {
            if (inChar >= '0' && inChar <= '9') 
            {
                return true;
            }
            if (inChar >= 'a' && inChar <= 'f') 
            {
                return true;
            }
            if (inChar >= 'A' && inChar <= 'F') 
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
