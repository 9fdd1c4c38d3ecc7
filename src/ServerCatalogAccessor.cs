/*
 * Gives COM clients the server catalog and supplies internal helpers to the rest of the assembly:
 * a string transform used for component ids and messages, and paths relative to the assembly's
 * folder. The static fields SOURCE and TRACE_OBJ_NAME are computed once through DecodeString when
 * the type is initialized.
 */
using System;
using System.Runtime.InteropServices;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.DB2;
using IBM.Data.Tools.db2vutlx;

namespace IBM.Data.Tools.db2vc2cs
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("e1ca723e-42c1-4c35-bc72-3e969ccb6c0b")]
    public class ServerCatalogAccessor : IServerCatalogAccessor
    {
        internal static readonly string SOURCE = DecodeString(string.Empty, 5);
        internal static readonly string TRACE_OBJ_NAME = DecodeString(string.Empty, 6);

        // returns catalog instance.
        [return: MarshalAs(UnmanagedType.Interface)]
        public ICatalog getCatalogInstance()
        {
            return ServerCatalogHelper.getInstance();
        }

        /// <summary>
        /// Each character uses two consecutive key values, starting at 1212283080 plus argPosition.
        /// The low byte is XORed with the first, the high byte with the second, and the two results
        /// swap places in the output character. Only the low 8 bits of each key value take effect,
        /// and interning makes equal results share one instance.
        /// </summary>
        internal static string DecodeString(string value, int argPosition)
        {
            char[] array = value.ToCharArray();
            int key = 1212283080 + argPosition;
            for (int i = 0; i < array.Length; i++)
            {
                char c = array[i];
                byte low = (byte)((c & 0xFF) ^ key++);
                byte high = (byte)((c >> 8) ^ key++);
                array[i] = (char)((low << 8) | high);
            }
            return string.Intern(new string(array));
        }

        // folder of this assembly.
        internal static string GetBaseDir()
        {
            // Takes the directory of the loaded assembly file, so the result follows wherever the
            // assembly was loaded from.
            return System.IO.Path.GetDirectoryName(typeof(ServerCatalogAccessor).Assembly.Location);
        }

        // path of a message catalog file in the folder of this assembly.
        internal static string MakeMessageCatalogPath(string file)
        {
            return System.IO.Path.Combine(GetBaseDir(), file);
        }
    }
}
