// The host example: stands for the IDE and its add-in. Reads commands from standard input,
// one a line: <ProgId or class name> <method> [arguments] (double quotes keep spaces),
// calls the method through the COM interface that the class implements (public static
// methods by reflection) and prints "name = value" for the result and each out parameter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using IBM.Data.Tools.db2vc2cs;

namespace Host
{
    /// <summary>
    /// Commands share state across input lines through the static fields below, so one command can
    /// set up something a later one relies on.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Classes are looked up in this assembly. Print also uses it to decide which returned
        /// objects are worth caching.
        /// </summary>
        static readonly Assembly s_library = typeof(CommandHelper).Assembly;
        /// <summary>
        /// Holds one object per class, reused by every later command on that class. Instance fills
        /// it lazily, and Print adds library objects that methods return.
        /// </summary>
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();
        /// <summary>
        /// This single listener is passed wherever a task or catalog listener parameter appears, so
        /// all callbacks print to the console.
        /// </summary>
        static readonly HostListener s_listener = new HostListener();
        /// <summary>
        /// This transparent proxy stands in for the IDE wherever an IServiceProvider parameter
        /// appears, and as the wizard's application argument.
        /// </summary>
        static readonly object s_ide = new IdeProxy().GetTransparentProxy();

        /// <summary>
        /// The main thread runs in a single-threaded apartment, which the WinForms dialogs need.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // A token is either a double-quoted run, where a backslash escapes the next
                // character, or a run of non-blanks. Only \" is unescaped afterwards. For example,
                // `Cls M "a b" "x \"y\""` yields Cls, M, a b and x "y".
                List<string> words = Regex.Matches(line, "\"((?:[^\"\\\\]|\\\\.)*)\"|(\\S+)").Cast<Match>()
                    .Select(m => (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Replace("\\\"", "\"")).ToList();
                // Lines with fewer than two words, or whose first word starts with #, are skipped
                // without being echoed.
                if (words.Count < 2 || words[0].StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                try
                {
                    Run(words[0], words[1], words.Skip(2).ToList());
                }
                catch (Exception e)
                {
                    // Reflection wraps what the method throws in a TargetInvocationException, so
                    // the inner exception is reported instead. The loop then goes on with the next
                    // line.
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine("error = " + inner.GetType().FullName + ": " + inner.Message);
                }
            }
        }

        static void Run(string className, string methodName, List<string> args)
        {
            // A class matches by its simple name or by any of its ProgIds, and the first public
            // match in GetTypes order wins.
            Type type = s_library.GetTypes().FirstOrDefault(t => t.IsPublic && (t.Name == className
                || t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == className)));
            if (type == null)
            {
                throw new ArgumentException("no class " + className);
            }
            // through the COM interface that the class implements, else a public static method
            MethodInfo method = type.GetInterfaces().SelectMany(i => i.GetMethods())
                .FirstOrDefault(m => m.Name == methodName)
                ?? type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
            if (method == null)
            {
                throw new ArgumentException("no method " + methodName);
            }
            // Instance methods all go to the cached object for the class.
            object target = method.IsStatic ? null : Instance(type);

            ParameterInfo[] parameters = method.GetParameters();
            // NewScriptWizard gets a fixed argument layout instead of conversions from the words.
            object[] values = type == typeof(NewScriptWizard) ? WizardArguments(args) : Arguments(parameters, args);

            // Invoke writes out and ref results back into values, which the loop below reads.
            object result = method.Invoke(target, values);
            if (method.ReturnType != typeof(void))
            {
                Print("result", result);
            }
            for (int n = 0; n < parameters.Length; n++)
            {
                // Ref and out parameters are printed after the call, and so are StringWriter
                // arguments, which collect text the method writes.
                if (parameters[n].ParameterType.IsByRef || values[n] is StringWriter)
                {
                    Print(parameters[n].Name, values[n]);
                }
            }
        }

        /// <summary>The values for the parameters: listeners, the IDE, a StringWriter, else the next arguments converted.</summary>
        static object[] Arguments(ParameterInfo[] parameters, List<string> args)
        {
            object[] values = new object[parameters.Length];
            for (int n = 0; n < parameters.Length; n++)
            {
                // For by-ref parameters, the element type is used for both matching and
                // conversion.
                Type p = parameters[n].ParameterType.IsByRef ? parameters[n].ParameterType.GetElementType() : parameters[n].ParameterType;
                // Out parameters, listeners, the IDE and StringWriters consume no command word.
                // Only the remaining parameters take words, in order.
                if (parameters[n].IsOut)
                    values[n] = null;
                else if (p == typeof(ITaskExecutionListener) || p == typeof(ICatalogListener))
                    values[n] = s_listener;
                else if (p.IsInterface && p.Name == "IServiceProvider")
                    values[n] = s_ide;
                else if (p == typeof(StringWriter))
                    values[n] = new StringWriter();
                else if (args.Count > 0)
                {
                    // Conversion uses the invariant culture: "1.5" becomes 1.5 and "true" becomes
                    // a bool. A type that cannot be converted throws, and Main reports the error.
                    values[n] = Convert.ChangeType(args[0], p, CultureInfo.InvariantCulture);
                    // Each word is used once. Words left over after the last parameter are
                    // ignored.
                    args.RemoveAt(0);
                }
                else
                    values[n] = p == typeof(string) ? "" : Activator.CreateInstance(p);
            }
            return values;
        }

        static object Instance(Type type)
        {
            object instance;
            // The first use creates the object with its parameterless constructor, and every later
            // use reuses it.
            if (!s_instances.TryGetValue(type, out instance))
            {
                instance = Activator.CreateInstance(type);
                s_instances[type] = instance;
            }
            return instance;
        }

        static void Print(string name, object value)
        {
            // Object arrays print nothing, so object-array arguments passed by reference are not
            // echoed.
            if (value is object[])
            {
                return;
            }
            // Only the first object of each class is cached. A later command naming that class
            // reaches it, and an existing entry is never replaced.
            if (value != null && value.GetType().Assembly == s_library && !s_instances.ContainsKey(value.GetType()))
            {
                s_instances[value.GetType()] = value; // e.g. the catalog that getCatalogInstance returns
            }
            // IFormattable values are printed with the invariant culture, so 1.5f prints as 1.5. A
            // null value prints as an empty string.
            Console.WriteLine(name + " = " + (value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value));
        }

        /// <summary>NewScriptWizard Execute projectDir itemName [customParams]: the IDE, its seven context params and the custom params.</summary>
        static object[] WizardArguments(List<string> args)
        {
            // projectDir defaults to ".". The second context entry is the name of its full path's
            // last folder, so "C:\work\App" gives "App".
            string projectDir = args.Count > 0 ? args[0] : ".";
            object[] context = { EnvDTE.Constants.vsWizardAddItem, Path.GetFileName(Path.GetFullPath(projectDir)), null,
                projectDir, args.Count > 1 ? args[1] : "", AppDomain.CurrentDomain.BaseDirectory, "" };
            // Words after the project folder and item name become the custom parameters, passed as
            // strings.
            object[] custom = args.Skip(2).Cast<object>().ToArray();
            // The final entry starts as wizardResultFailure. Run prints it if the method returns
            // it by reference.
            return new object[] { s_ide, IntPtr.Zero, context, custom, EnvDTE.wizardResult.wizardResultFailure };
        }
    }

    /// <summary>Prints each callback of the task and catalog listeners.</summary>
    public class HostListener : ITaskExecutionListener, ICatalogListener
    {
        public void taskMessageAdded(string sTaskGuid, string strSomeMessage)
        {
            // TrimEnd strips trailing whitespace such as newlines, so each message prints on one
            // line.
            Console.WriteLine("taskMessageAdded(" + sTaskGuid + ") " + strSomeMessage.TrimEnd());
        }

        public void taskCompleted(string sTaskGuid, int sCompletionCode)
        {
            Console.WriteLine("taskCompleted(" + sTaskGuid + ") " + sCompletionCode);
        }

        public void catalogChanged(string catalog)
        {
            Console.WriteLine("catalogChanged " + catalog);
        }
    }

    /// <summary>
    /// The IDE: answers as DTE, as OLE IServiceProvider (QueryService hands back itself)
    /// and as IVsUIShell (0 for its calls).
    /// </summary>
    public class IdeProxy : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
    {
        /// <summary>
        /// The proxy is typed as MarshalByRefObject, and CanCastTo below widens the set of
        /// interfaces it can be cast to.
        /// </summary>
        public IdeProxy() : base(typeof(MarshalByRefObject)) { }

        public string TypeName { get; set; }

        /// <summary>
        /// Casts succeed only to the types listed here. Any other cast of the proxy fails.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return fromType == typeof(EnvDTE.DTE) || fromType == typeof(EnvDTE._DTE)
                || fromType == typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)
                || fromType == typeof(Microsoft.VisualStudio.Shell.Interop.IVsUIShell)
                || fromType == typeof(IBM.Data.Tools.db2vstrt.IServiceProvider);
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object[] args = call.Args;
            if (method.Name == "QueryService")
            {
                args[2] = Marshal.GetIUnknownForObject(GetTransparentProxy());
            }
            Type returns = method.ReturnType;
            // Every call returns the type's default: 0 or false for value types, and null for
            // references and void.
            object result = returns == typeof(void) ? null : returns.IsValueType ? Activator.CreateInstance(returns) : null;
            // Passing args back as out arguments lets the QueryService pointer reach the caller.
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
