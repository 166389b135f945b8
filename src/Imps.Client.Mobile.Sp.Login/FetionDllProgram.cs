/*
 * Starts the client. It reads the configuration, then prepares graphics, then calls
 * ToolsUtility.SetRM. Next it removes the previous run's log files, starts the GPRS log and runs
 * MainForm until it closes. Graphics setup empties or creates a Temp folder under the Fetion
 * documents path before initialising the drawing managers, then picks a custom or default
 * background. Any exception during startup or the run is logged, and FetionUIMain then returns.
 */
using System;
using System.IO;
using System.Windows.Forms;
using fg;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Login;

namespace Imps.Client.Mobile.Sp.Login
{
    public class FetionDllProgram
    {
        public static void FetionUIMain()
        {
            try
            {
                // Configuration is read before anything else, so later setup runs with the loaded
                // settings.
                ApplicationConfiguration ac = new ApplicationConfiguration();
                ac.ReadConfig();
                InitializeGraphics();
                ToolsUtility.SetRM();

                // Logs from the previous run are deleted. File.Delete does nothing when a file is
                // absent.
                string sFilePath = Path.Combine(ToolsUtility.ApplicationPath, "Imps_Log.txt");
                File.Delete(sFilePath);
                sFilePath = Path.Combine(ToolsUtility.ApplicationPath, "Imps_Sent.txt");
                File.Delete(sFilePath);
                sFilePath = Path.Combine(ToolsUtility.ApplicationPath, "Imps_Received.txt");
                File.Delete(sFilePath);

                ToolsUtility.CreateLogGprsWrite("Wm", "V3.0");
                // Blocks until the main form closes.
                Application.Run(new MainForm());
            }
            catch (TypeLoadException ex)
            {
                // The conditional covers the whole concatenation. If Message were null, an empty
                // string would be logged and the type name dropped.
                ToolsUtility.LogWriter(ex.Message == null ? "" : ex.Message + ex.GetType().ToString(), 
                    "Application.Run.TypeLoadException");
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message == null ? "" : ex.Message + ex.GetType().ToString(),
                    "Application.Run.IOException");
            }
            catch (Exception ex)
            {
                ToolsUtility.LogWriter(ex.Message == null ? "" : ex.Message + ex.GetType().ToString(),
                    "Application.Run.Exception");
            }
        }

        /// <summary>
        /// Leaves an empty Temp folder. Existing files in it are deleted, and the folder is created
        /// if missing.
        /// </summary>
        static void DeleteTempGraphicsFiles()
        {
            string sTempGraphicsPath = GdiHelper.GetMyDocumentFetionPath() + "Temp\\";

            if (System.IO.Directory.Exists(sTempGraphicsPath))
            {
                string[] rgstrFiles = System.IO.Directory.GetFiles(sTempGraphicsPath);

                foreach (string strFile in rgstrFiles)
                {
                    System.IO.File.Delete(strFile);
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(sTempGraphicsPath);
            }
        }
        static void InitializeGraphics()
        {
            // The temporary image folder is cleaned before the managers start.
            DeleteTempGraphicsFiles();

            FontManager.Initialize();
            ParamManager.Initialize();
            ColorManager.Initialize();
            PenManager.Initialize();
            GdiGraphics.InitializeEnv();
            TempBmpDC.Initialize();
            BmpManager.Initialize();
            Controls.EmotionManager.CreateSingleton();
            string sCustomBgPath = GdiHelper.GetMyDocumentFetionPath() + "CustomBg.png";
            // CustomBg.png takes priority when present. Otherwise the default background is used.
            if (System.IO.File.Exists(sCustomBgPath))
            {
                GdiGraphics.SetBackGroundImage(sCustomBgPath);
            }
            else
            {
                GdiGraphics.SetDefaultBackGroundImage();
            }
        }
    }
}
