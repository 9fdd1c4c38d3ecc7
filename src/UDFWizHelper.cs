using System.Runtime.InteropServices;

using IBM.Data.Tools.db2vutlx;
using IBM.Data.Tools.db2vwiz.udf.gui;
using IBM.Data.Tools.db2vc2cs.UDF;

namespace IBM.Data.Tools.db2vc2cs
{
  #region Class UDFWizHelper
  /// <summary>
  /// Helper class for extension wizard.
  /// </summary>
  [GuidAttribute("ee580a6d-c855-438c-9e0f-db87f74cd8d1")]
  [ProgId("IBM.db2vc2cs.UDFWizHelper.2")]
  [ClassInterface(ClassInterfaceType.None)]
  public class UDFWizHelper : IUDFWizHelper
  {
    #region member variables
    static string m_strProjectPath = ServerCatalogAccessor.GetBaseDir();
    static Product m_activeProduct = Product.Engine;
    #endregion

    #region constructor
    public UDFWizHelper()
    {
      LogUtil log = new LogUtil(ServerCatalogAccessor.MakeMessageCatalogPath(Trace.FUNCTION_TRACE), m_activeProduct, 1, m_strProjectPath, 10);
      log.FunctionExit(10, 0);
    }
    #endregion

    #region IUDFWizHelper Members

    /// <summary>
    /// Run the wizard
    /// </summary>
    /// <param name="prjPath">The project path.</param>
    /// <param name="strSelectedTestproject">The currently selected test project.</param>
    /// <param name="firstProjectName">The first project in selection, which is used to populate all the projects.</param>
    /// <param name="ret">Return value for the wizard</param>
    public void RunWizard(string prjPath, string strSelectedTestproject, string firstProjectName, out int ret)
    {
      Trace.WriteMsg = ServerCatalogAccessor.MakeMessageCatalogPath(Trace_Constants.MSG_CATALOG_File);

      LogUtil log = new LogUtil(ServerCatalogAccessor.MakeMessageCatalogPath(Trace.FUNCTION_TRACE), m_activeProduct, LogUtil.DB2VC2CS_TRACE, m_strProjectPath, Trace_Constants.MSG_UDF_Wizard);

      if (Trace.LOGLEVEL >= Trace.Level.Function)
      {
        log.FunctionEntry(Trace_Constants.MSG_Generate_Extension);
      }

      IUDFWizardGUI wizard = new IUDFWizardGUI(prjPath, strSelectedTestproject, firstProjectName);

      if (wizard.DisplayWizard() == System.Windows.Forms.DialogResult.Cancel)
      {
        // User hit Cancel button.  Do not display wizard again.
        wizard.Dispose();
        wizard = null;
        ret = 0;
        if (Trace.LOGLEVEL >= Trace.Level.Function)
        {
          log.FunctionExit("1st Call with wizard cancel {0}", ret);
        }
        return;
      }
      else
      {
        wizard.Dispose();
        wizard = null;
      }
      // Finished.
      ret = 1;
      if (Trace.LOGLEVEL >= Trace.Level.Function)
      {
        log.FunctionExit("1st Call {0}", ret);
      }
    }

    /// <summary>
    /// Run the wizard
    /// 
    /// Its 2nd call for the wizard and returns with the information needed to run the proper task.
    /// when the 1st call brings up a new project and when user click on Ok afetr choosing a new project,
    /// 2nd call will return information the project selected with method "Existing Project"
    /// </summary>
    /// <param name="prjPath">The project path.</param>
    /// <param name="strPathToDotNetProject">The path to the dotnet project.</param>
    /// <param name="strSelectedTestproject">The currently selected test project.</param>
    /// <param name="ret">Return value for the wizard</param>
    public void RunWizard2(string prjPath, out string strPathToDotNetProject, out string strSelectedTestproject, out int ret)
    {
      Trace.WriteMsg = ServerCatalogAccessor.MakeMessageCatalogPath(Trace_Constants.MSG_CATALOG_File);

      LogUtil log = new LogUtil(ServerCatalogAccessor.MakeMessageCatalogPath(Trace.FUNCTION_TRACE), m_activeProduct, LogUtil.DB2VC2CS_TRACE, m_strProjectPath, Trace_Constants.MSG_UDF_Wizard);

      if (Trace.LOGLEVEL >= Trace.Level.Function)
      {
        log.FunctionEntry(Trace_Constants.MSG_Generate_Extension);
      }

      strPathToDotNetProject = "";
      strSelectedTestproject = "";

      IUDFWizardGUI wizard = new IUDFWizardGUI(prjPath);

      if (wizard.DisplayWizard() == System.Windows.Forms.DialogResult.Cancel)
      {
        // User hit Cancel button.  Do not display wizard again.
        wizard.Dispose();
        wizard = null;
        ret = 0;
        if (Trace.LOGLEVEL >= Trace.Level.Function)
        {
          log.FunctionExit("2nd Call with wizard cancel {0}", ret);
        }
      }
      else
      {
        ret = 0;
        strPathToDotNetProject = wizard.GetProjectName();
        strSelectedTestproject = wizard.GetTestProjectName();
        wizard.Dispose();
        wizard = null;
        // Finished.
        ret = 1;
        if (Trace.LOGLEVEL >= Trace.Level.Function)
        {
          log.FunctionExit("2nd Call {0}", ret);
        }
      }

    }

    #endregion
  } // end of class
  #endregion
}
