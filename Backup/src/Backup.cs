/*
 * On form load, reads the install directory from the local-machine registry and copies the Rentals
 * database and log files from it into a Temp subfolder, after deleting any earlier copies found
 * there. File checks, deletes and copies go through a late-bound Scripting.FileSystemObject, with
 * progress-bar step changes and one- or two-second sleeps between stages. The form closes itself
 * when the copy finishes, when no install directory is set, or after an error is shown, and
 * closing this main form ends the application.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Backup
{
    public partial class Backup
    {
        private void Backup_Load(object sender, EventArgs e)
        {
            try
            {
                object objFSO = Interaction.CreateObject("Scripting.FileSystemObject", "");

                RegistryKey objRegKey = Registry.LocalMachine;
                // If the key is missing, OpenSubKey returns null, so the GetValue call throws and
                // the catch block reports it in a message box.
                objRegKey = objRegKey.OpenSubKey("SOFTWARE\\\\RALNONO.Settings");
                var installDir = objRegKey.GetValue("Install Directory");

                // A missing or empty "Install Directory" value means there is nothing to back up,
                // so the form closes without touching any files.
                if( installDir == null || Strings.Len(installDir) < 1)
                {
                    this.Close();
                }
                else
                {

                    object strDB = installDir.ToString() + "\\Rentals.db";
                    object strLOG = installDir.ToString() + "\\Rentals.log";
                    // The trailing backslash matters for CopyFile below, which treats a
                    // destination ending in a separator as a folder and keeps each source file's
                    // name inside it.
                    object strTempDir = installDir.ToString() + "\\Temp\\";
                    
                    this.ProgressBar1.Step = 2;
                    Thread.Sleep(1000);

                    // When the temp folder does not yet exist, it is created first; the copies below
                    // are made on every run.
                    if (Directory.Exists(Conversions.ToString(strTempDir)) == false)
                    {
                        Directory.CreateDirectory(Conversions.ToString(strTempDir));
                        this.ProgressBar1.Step = 4;
                        Thread.Sleep(2000);

                    }
                    // delete previous backups and store new ones
                    {
                        // Passing true to Delete removes the old copy even if it is read-only.
                        if (Conversions.ToBoolean(NewLateBinding.LateGet(objFSO, null, "FileExists", new object[] {
									Operators.AddObject(strTempDir, "\\Rentals.db")
								}, null, null, null)))
                        {
                            object objFile = NewLateBinding.LateGet(objFSO, null, "GetFile", new object[] {
										Operators.AddObject(strTempDir, "\\Rentals.db")
									}, null, null, null);
                            NewLateBinding.LateCall(objFile, null, "Delete", new object[] {
										true
									}, null, null, null, true);
                            this.ProgressBar1.Step = 2;
                            Thread.Sleep(1000);
                        };

                        if (Conversions.ToBoolean(NewLateBinding.LateGet(objFSO, null, "FileExists", new object[] {
									Operators.AddObject(strTempDir, "\\Rentals.log")
								}, null, null, null)))
                        {
                            object objFile = NewLateBinding.LateGet(objFSO, null, "GetFile", new object[] {
										Operators.AddObject(strTempDir, "\\Rentals.log")
									}, null, null, null);
                            NewLateBinding.LateCall(objFile, null, "Delete", new object[] {
										true
									}, null, null, null, true);
                            this.ProgressBar1.Step = 2;
                            System.Threading.Thread.Sleep(1000);
                        };

                        // A source file that does not exist is skipped without error, so a missing
                        // log still lets the database be copied.
                        if (Conversions.ToBoolean(NewLateBinding.LateGet(objFSO, null, "FileExists", new object[] {
									RuntimeHelpers.GetObjectValue(strDB)
								}, null, null, new bool[] {
									true
								})))
                        {
                            // The third argument true allows an existing file of the same name in
                            // the Temp folder to be overwritten.
                            NewLateBinding.LateCall(objFSO, null, "CopyFile", new object[] {
										RuntimeHelpers.GetObjectValue(strDB),
										RuntimeHelpers.GetObjectValue(strTempDir)
									}, null, null, new bool[] {
										true,
										true
									}, true);
                        };

                        this.ProgressBar1.Step = 2;
                        Thread.Sleep(1000);
                        if (Conversions.ToBoolean(NewLateBinding.LateGet(objFSO, null, "FileExists", new object[] {
									RuntimeHelpers.GetObjectValue(strLOG)
								}, null, null, new bool[] {
									true
								})))
                        {
                            NewLateBinding.LateCall(objFSO, null, "CopyFile", new object[] {
										RuntimeHelpers.GetObjectValue(strLOG),
										RuntimeHelpers.GetObjectValue(strTempDir)
									}, null, null, new bool[] {
										true,
										true
									}, true);
                        };

                        this.ProgressBar1.Step = 2;
                        Thread.Sleep(1000);
                    };

                    // The application's shutdown mode ends the process once this main form closes,
                    // so this is the normal exit after a backup.
                    this.Close();
                } 
            }
            catch (Exception ex)
            {
                // SetProjectError records the exception for the Visual Basic Err object, and
                // ClearProjectError resets it once the message has been shown.
                ProjectData.SetProjectError(ex);
                Exception errText = ex;
                Interaction.MsgBox(errText.Message, MsgBoxStyle.OkOnly);
                this.Close();
                ProjectData.ClearProjectError();
            }
        }
    }
}
