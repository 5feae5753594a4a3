// Stand-in for the suite framework's WPF-side engine wrapper: loads the engine named by FPathedEngine
// (the native COM engine in the suite; here a .NET assembly of that name) and passes command XML to it.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Torritix.Tuning.Common.Business;

namespace Torritix.Tuning.Common.Applications
{
    /// <summary>
    /// Loads the assembly named by FPathedEngine's file name (".\\QTPGLib.dll" → QTPGLib), creates its
    /// engine class (the public class with a parameterless constructor and a public
    /// List&lt;string&gt; Execute(string) method) and passes command XML to it.
    /// </summary>
    public abstract class TWpfSQLTuningBaseCOMWrapper : TSQLTuningBaseCOMWrapper
    {
        #region Fields

        /// <summary>
        /// The engine's path as the suite names it, e.g. ".\\QTPGLib.dll".
        /// </summary>
        protected string FPathedEngine;

        private object FEngine;
        private MethodInfo FExecute;

        #endregion

        protected TWpfSQLTuningBaseCOMWrapper(CompositionContainer aContainer)
        {
        }

        #region Methods

        public override List<string> Execute(string aCommandXML)
        {
            if (FEngine == null)
            {
                LoadEngine();
            }

            object lReply;
            try
            {
                lReply = FExecute.Invoke(FEngine, new object[] { aCommandXML });
            }
            catch (TargetInvocationException lException)
            {
                ExceptionDispatchInfo.Capture(lException.InnerException ?? lException).Throw();
                throw;
            }

            return lReply == null ? new List<string>() : new List<string>((IEnumerable<string>)lReply);
        }

        private void LoadEngine()
        {
            // The assembly name in a Windows or Unix engine path: the file name without ".dll".
            string lName = (FPathedEngine ?? string.Empty).Split('\\', '/').Last();
            if (lName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                lName = lName.Substring(0, lName.Length - 4);
            }
            if (string.IsNullOrEmpty(lName))
            {
                throw new InvalidOperationException("No engine is named (FPathedEngine is empty).");
            }

            Assembly lAssembly = Assembly.Load(new AssemblyName(lName));
            foreach (Type lType in lAssembly.GetExportedTypes().OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                if (!lType.IsClass || lType.IsAbstract || lType.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                MethodInfo lExecute = lType.GetMethod("Execute", BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
                if (lExecute != null && typeof(IEnumerable<string>).IsAssignableFrom(lExecute.ReturnType))
                {
                    FEngine = Activator.CreateInstance(lType);
                    FExecute = lExecute;
                    return;
                }
            }

            throw new InvalidOperationException("The engine assembly " + lName + " has no engine class with Execute(string).");
        }

        #endregion
    }
}
