/*
 * Exposes four COM-callable entry points that each open one DB2 object-creation wizard (table,
 * view, trigger or index) for a named connection and return the schema and object name the user
 * chose. Every method follows the same sequence. It starts a FunctionTracer with its own id and
 * presets the out values to failure. It then runs the modal wizard, copies the names back only
 * when the dialog was not cancelled, and closes the trace with the same id. The static constructor
 * fills the component id and category that every tracer call reads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IBM.Data.Tools.db2vwiz;
using IBM.Data.Tools.db2vwiz.ctable.gui;
using IBM.Data.Tools.db2vwiz.view.gui;
using IBM.Data.Tools.db2vwiz.trigger.gui;
using IBM.Data.Tools.db2vwiz.cindx.gui;
using IBM.Data.Tools.db2vutlx;
using IBM.Data.Tools.Utilities.Common;
namespace IBM.Data.Tools.db2vc2cs
{
	/// <summary>
	/// The ProgId, Guid and ClassInterface None attributes let COM clients create the class by name
	/// and reach it through IGeneralWizHelper rather than a generated class interface.
	/// </summary>
	[ProgId("IBM.db2vc2cs.GeneralWizHelper.2")]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("5dadf715-f2ef-4ac5-9e2f-1616e02a279a")]
	public class GeneralWizHelper : IGeneralWizHelper
	{
		private static String COMPID;
		private static db2vutlx.PerfTracer.Component COMPID_PROP;
		/// <summary>
		/// Only records an entry and an immediate exit under trace id 10; no wizard state is kept
		/// between calls.
		/// </summary>
		public GeneralWizHelper()
		{
			db2vutlx.FunctionTracer tmPerf_;
			tmPerf_ = new db2vutlx.FunctionTracer(
				ServerCatalogAccessor.DecodeString(string.Empty, 4), 
				COMPID_PROP, 
				1, 
				COMPID, 
				10);
			tmPerf_.miFunctionExit(10, 0);
		}

		public void RunNewTableScriptWizard(string connectionName, out string schemaName, out string tableName, out int retval)
		{
			db2vutlx.FunctionTracer tmPerf_;
			CreateTableWizard wizard;
			DialogResult result;

			tmPerf_ = new db2vutlx.FunctionTracer(
				ServerCatalogAccessor.DecodeString(string.Empty, 4), 
				COMPID_PROP, 
				1, 
				COMPID, 
				20);
			// Out values are preset so the caller gets empty names and retval 1 whenever the
			// wizard does not finish with a non-cancel result.
			schemaName = string.Empty;
			tableName = string.Empty;
			retval = 1;
			wizard = new CreateTableWizard(connectionName);
			result = wizard.runWizard();
			// Any result other than Cancel, such as OK or None, counts as success and yields
			// retval 0 with the names read back from the wizard.
			if (result != DialogResult.Cancel)
			{
				schemaName = wizard.getSchemaName();
				tableName = wizard.getTableName();
				retval = 0;
			}
			else
			{
				retval = 1;
			}
			// The exit id 20 matches the id passed when the tracer was created, pairing the two
			// trace records; the other wizard methods do the same with 30, 40 and 50.
			tmPerf_.miFunctionExit(20, 0);
		}

		public void RunNewViewScriptWizard(string connectionName, out string schemaName, out string viewName, out int retval)
		{
			db2vutlx.FunctionTracer tmPerf_;
			CreateViewWizard wizard;
			DialogResult result;

			tmPerf_ = new db2vutlx.FunctionTracer(
				ServerCatalogAccessor.DecodeString(string.Empty, 6), 
				COMPID_PROP, 
				1, 
				COMPID, 
				30);
			schemaName = string.Empty;
			viewName = string.Empty;
			retval = 1;
			wizard = new CreateViewWizard(connectionName);
			result = wizard.runWizard();
			if (result != DialogResult.Cancel)
			{
				schemaName = wizard.getSchemaName();
				viewName = wizard.getViewName();
				retval = 0;
			}
			else
			{
				retval = 1;
			}
			tmPerf_.miFunctionExit(30, 0);
		}

		public void RunNewTriggerScriptWizard(string connectionName, out string schemaName, out string triggerName, out int retval)
		{
			db2vutlx.FunctionTracer tmPerf_;
			CreateTriggerWizard wizard;
			DialogResult result;

			tmPerf_ = new db2vutlx.FunctionTracer(
				ServerCatalogAccessor.DecodeString(string.Empty, 10), 
				COMPID_PROP, 
				1, 
				COMPID, 
				40);
			schemaName = string.Empty;
			triggerName = string.Empty;
			retval = 1;
			wizard = new CreateTriggerWizard(connectionName);
			result = wizard.runWizard();
			if (result != DialogResult.Cancel)
			{
				schemaName = wizard.getSchemaName();
				triggerName = wizard.getTriggerName();
				retval = 0;
			}
			else
			{
				retval = 1;
			}
			tmPerf_.miFunctionExit(40, 0);
		}

		public void RunNewIndexScriptWizard(string connectionName, out string schemaName, out string indexName, out int retval)
		{
			db2vutlx.FunctionTracer tmPerf_;
			CreateIndexWizard wizard;
			DialogResult result;

			tmPerf_ = new db2vutlx.FunctionTracer(
				ServerCatalogAccessor.DecodeString(string.Empty, 9), 
				COMPID_PROP, 
				1, 
				COMPID, 
				50);
			schemaName = string.Empty;
			indexName = string.Empty;
			retval = 1;
			wizard = new CreateIndexWizard(connectionName);
			result = wizard.runWizard();
			if (result != DialogResult.Cancel)
			{
				schemaName = wizard.getSchemaName();
				indexName = wizard.getIndexName();
				retval = 0;
			}
			else
			{
				retval = 1;
			}
			tmPerf_.miFunctionExit(50, 0);
		}

		/// <summary>
		/// Runs before the first instance is built, so COMPID and COMPID_PROP are set before any
		/// constructor or wizard method passes them to a tracer.
		/// </summary>
		static GeneralWizHelper()
		{
			COMPID = ServerCatalogAccessor.DecodeString(string.Empty, 3);
			COMPID_PROP = db2vutlx.PerfTracer.Component.Tools;
		}

	}
}
