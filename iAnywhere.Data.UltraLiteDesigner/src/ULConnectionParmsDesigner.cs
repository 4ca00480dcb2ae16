using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Resources;
using System.Security;


namespace iAnywhere.Data.UltraLite
{
    public class ULConnectionParmsDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        //  do the COM calls to get the current project DTE object
        [DllImport("ole32.dll")]
        internal static extern uint GetRunningObjectTable(uint res, out IRunningObjectTable ROT);
        [DllImport("ole32.dll")]
        internal static extern uint CreateBindCtx(uint res, out IBindCtx ctx);        

        // called when the designer object is created. All we want ot do is fill in some defaults based on the current project configuration
        public override void Initialize(IComponent c)
        {
            //  call the base class initalize just in case it does some work
            base.Initialize(c);

            //  swallow all our exceptions, since we don't want to disturb the designer host
            try
            {
                GetDesignerDefaults((ULConnectionParms)c);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        ///  this function gets the current DTE retained by the designer host
        ///  unlike EnvDTE.Dte.GetActiveObject, we don't add a reference to the vsole.dll, since it has a lot of dependencies
        /// </summary>
        internal static EnvDTE.DTE GetCurrentDTE()
        {
            EnvDTE.DTE currentDte = null;
            Object comObject;
            IBindCtx m_bind_ctx;
            IRunningObjectTable m_running_object_table;
            IEnumMoniker m_moniker_enum;
            IMoniker[] m_monikers = new IMoniker[1];
            IntPtr nFetched = IntPtr.Zero;

            string name;

            UInt32 result = GetRunningObjectTable(0, out m_running_object_table);
            if (result != 0)
            {
                //  we didn't get a running object?
                return null;
            }

            // using private bind context gets correct moniker strings when shell used through automation:
            m_running_object_table.EnumRunning(out m_moniker_enum);
            if (m_moniker_enum != null)
            {

                m_moniker_enum.Reset();
                CreateBindCtx(0, out m_bind_ctx);

                // assume the current process is the first Visual Studio instance that we care about
                Process currentProcess = Process.GetCurrentProcess();
                // The display name is matched by substring, so the ROT entry for this process's
                // own DTE is chosen over other running instances; only the ProgID with this exact
                // version text is recognised.
                string dtePrefix = "VisualStudio.DTE.8.0" + ":" + currentProcess.Id.ToString();
                // Next fills one moniker per call and returns 0 (S_OK) while entries remain;
                // nFetched is passed as a null pointer, which is allowed when only one element is
                // requested.
                while (m_moniker_enum.Next(1, m_monikers, nFetched) == 0)
                {
                    m_monikers[0].GetDisplayName(m_bind_ctx, null, out name);
                    if (name.IndexOf(dtePrefix) != -1)
                    {
                        // The first matching entry wins and the loop stops, so at most one DTE
                        // object is taken from the table.
                        m_running_object_table.GetObject(m_monikers[0], out comObject);
                        currentDte = (EnvDTE.DTE)comObject;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            // Null when the running object table has no entries or no entry carries this process's
            // DTE prefix.
            return currentDte;
        }

        /// <summary>
        /// gets the project that currently has focus
        /// </summary>
        internal static EnvDTE.Project GetCurrentProject(EnvDTE.DTE dte)
        {
            EnvDTE.Project rval = null;
            if ((dte != null) && (dte.Solution.Count > 0) && (dte.Solution.Projects.Count > 0) && (dte.ActiveDocument != null))
            {
                EnvDTE.Document activeDocument = dte.ActiveDocument;
                EnvDTE.Project p = null;
                EnvDTE.ProjectItem pi = null;
                string fileName = null;
                // Automation collections are 1-based, so both loops run from 1 through Count
                // inclusive.
                for (int i = 1; i <= dte.Solution.Projects.Count; i++)
                {
                    p = dte.Solution.Projects.Item(i);
                    for (int j = 1; j <= p.ProjectItems.Count; j++)
                    {
                        pi = p.ProjectItems.Item(j);
                        // FileNames is also indexed from 1; index 1 is the item's first file path.
                        fileName = pi.get_FileNames(1);
                        // The comparison is ordinal and case-sensitive, so a path differing only
                        // in letter case does not match.
                        if (fileName.Equals(activeDocument.FullName))
                        {
                            rval = p;
                            // This break leaves only the inner loop, so scanning continues through
                            // later projects and a later match replaces an earlier one.
                            break;
                        }
                    }
                }
            }
            return rval;
        }

        internal void GetDesignerDefaults(ULConnectionParms dbnp)
        {
            //  wrap any exceptions inside this function since we don't want to crash the designer host
            //   for any reason
            try
            {
                //  get the DTE. This should always be available from the designer host
                EnvDTE.DTE currentDTE = GetCurrentDTE();
                if (currentDTE != null)
                {
                    //  NB: The DTE get active project returns the "last selected" project, NOT the project that has an open solution item.
                    //  We need to get the project that currently has focus, since we need to ensure the configurtion is for the project with open files.
                    EnvDTE.Project currentProject = GetCurrentProject((EnvDTE.DTE)currentDTE);
                    if (currentProject != null)
                    {
                        // first construct the directory \Program Files\outputfilename (no folder)
                        string folder = @"\Program Files\";
                        // The output name is cut at its first dot, e.g. "MyApp.exe" becomes
                        // "MyApp", giving "\Program Files\MyApp"; a name such as "My.App.exe"
                        // becomes just "My".
                        folder = Path.Combine(folder, currentProject.Properties.Item("OutputFileName").Value.ToString().Split(new char[] { '.' })[0]);
                        // With the example above this yields "\Program Files\MyApp.udb", and the
                        // schema line yields "\Program Files\MyApp.usm".
                        dbnp.DatabaseOnCE = folder + ".udb";
                        dbnp.SchemaOnCE = folder + ".usm";
                        // Desktop paths are cleared so only the device paths are set by default.
                        dbnp.DatabaseOnDesktop = "";
                        dbnp.SchemaOnDesktop = "";

                        //  now do the same to add references
                        {
                            // The cast throws if the project object is not a VSProject, and the
                            // outer catch then skips the rest, including the release of the DTE.
                            VSLangProj.VSProject vseProject = (VSLangProj.VSProject)currentProject.Object;
                            try
                            {
                                vseProject.References.Add("iAnywhere.Data.UltraLite.resources");

                            }
                            catch (Exception)
                            {
                                //  reference already added
                            }
                        }
                    }
                    // Reached only when no exception was thrown earlier in this block, so an
                    // exception leaves the COM reference held.
                    Marshal.ReleaseComObject(currentDTE);
                }
            }
            catch (Exception)
            {
            }

        }

    }


}
