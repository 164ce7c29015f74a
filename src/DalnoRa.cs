/*
 * Runs as an installer component for a Revit add-in. The constructor loads localized strings and a
 * culture from a registry value, and the Install, Rollback and Uninstall overrides use them for
 * every message box and exception text. Install needs at least one install path from RegistryInfo
 * and shows InstallForm modally, turning a cancel into an InstallException. Rollback and Uninstall
 * both go through Cleanup, which removes the add-in for each installed version name and then
 * deletes the registry key. The m_InstallForm field is shared between Install and the
 * BeforeRollback handler.
 */
namespace DalnoRa
{
    using System;
    using System.Resources;
    using System.Globalization;
    using System.ComponentModel;
    using System.Configuration;
    using System.Configuration.Install;
    using System.Collections;
    using System.Windows.Forms;
    using System.Diagnostics;

    /// <summary>
    /// 메인 클래스
    /// </summary>
    /// 
    [RunInstaller(true)]

    public class DalnoRa1 : System.Configuration.Install.Installer
    {
        /// <summary>
        /// 리소스매니저
        /// </summary>
        protected System.Resources.ResourceManager m_NorbeviaLinkResource;
        
        /// <summary>
        /// 언어정보
        /// </summary>
        protected System.Globalization.CultureInfo m_CultureInfo;


        /// <summary>
        /// 설치화면
        /// </summary>
        protected InstallForm m_InstallForm;  

        /// <summary>
        /// 생성자
        /// </summary>
        public DalnoRa1()
        {
            // InitializeComponent must run first so the BeforeRollback handler is attached. If
            // either step throws, the installer is disposed and the original exception rethrown,
            // so no half-built instance is returned.
            try
            {
                InitializeComponent();
                this.InitializeUI();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 초기화
        /// </summary>
        public bool InitializeUI()
        {
            m_InstallForm = null;
            // Strings are looked up by key together with m_CultureInfo, so every later message
            // depends on the culture chosen below.
            m_NorbeviaLinkResource = new ResourceManager("DalnoRa.NorbeviaLinkInstallResourceFile", System.Reflection.Assembly.GetExecutingAssembly());

            string Language = RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallerLanguage");
            try
            {
                // The registry value is read as a numeric locale ID. For example, "1042" converts
                // to 1042 and gives the Korean culture, while a non-numeric value such as "abc"
                // makes Convert.ToInt32 throw and lands in the catch below.
                m_CultureInfo = new CultureInfo(Convert.ToInt32(Language));
            }
            catch (System.Exception)
            {
                MessageBox.Show(m_NorbeviaLinkResource.GetString("LoadResourceFailed", m_CultureInfo),
                    m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));
                // Returning false here stops before the Revit check and the visual-style setup.
                return false;
            }               

            try
            {
                
                //Revit.exe 가 이미 실행중이면 메시지 출력
                // 
                if (Process.GetProcessesByName("Revit").Length > 0)
                {
                    // A running Revit process only produces a warning; setup still continues and
                    // the method can still return true.
                    MessageBox.Show(m_NorbeviaLinkResource.GetString("RuningRevit", m_CultureInfo),
                        m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));
                }                 

                // These set process-wide Windows Forms defaults, so they have to happen before
                // InstallForm is created in Install.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch (System.Exception)
            {
                MessageBox.Show(m_NorbeviaLinkResource.GetString("ErrorMessage", m_CultureInfo),
                 m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));
                return false;
            }               

            return true;
        }

        /// <summary>
        /// 설치 / 업그레이드 / 언인스톨 / 롤백 /
        /// </summary>
        /// <param name="uninstall"></param>
        public void Cleanup(bool uninstall)
        {
            String strRemoveVersion;
            Hashtable hasPaths;
            ArrayList listName;

            // The message starts with the localized header and gains one line per version in the
            // loop. For example, versions A and B give the header, then A, then B on separate
            // lines.
            strRemoveVersion = m_NorbeviaLinkResource.GetString("RemoveMessage", m_CultureInfo);

            hasPaths = RegistryInfo.GetInstallPath();
            listName = RegistryInfo.GetInstalledVersionName();

            // Both the path table and the version list must be non-empty. The path for each
            // version is found by using its name as the key into hasPaths.
            if ((hasPaths != null && hasPaths.Count > 0) &&
                 (listName != null && listName.Count > 0))
            {
                for (int iIndex = 0; iIndex < listName.Count; iIndex++)
                {
                    strRemoveVersion += "\n" + listName[iIndex];

                    RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallLocation");
                    // GetVirtualPaths is called with this version's path before RemoveAddin, so
                    // the removal runs against the paths just prepared.
                    RegistryInfo.GetVirtualPaths((string)hasPaths[listName[iIndex]]);

                    // A failure for one version is only written to debug output, so the loop still
                    // moves on to the remaining versions.
                    try
                    {
                        RevitAddin.RemoveAddin();
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(e.ToString());
                    }
                }                    
            }
            //
            // 레지스트리 삭제
            // 
            // 모든 레지스트리 삭제 
            RegistryInfo.DeleteNorbeviaLinkRegKey();

            //
            // 옵션: uninstall이 true이면, 삭제된 버전 리스트 출력
            // 
            if (uninstall && (null != listName && (0 != listName.Count)))
            {
                // Only an uninstall shows the list; a rollback calls Cleanup(false) and shows
                // nothing.
                MessageBox.Show(strRemoveVersion, m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));
            }
        }

        /// <summary>
        /// Install
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // The base installer runs first, and the add-in specific work only follows if it
            // returns normally.
            base.Install(stateSaver);

            try
            {
                // An empty path table means there is no Revit installation to target, so the
                // install is aborted with a message.
                if (RegistryInfo.GetInstallPath().Count > 0)
                {
                    m_InstallForm = new InstallForm();
                    // Application.Run blocks until the form closes, after which m_cancelled
                    // records whether the user backed out.
                    Application.Run(m_InstallForm);

                    if (m_InstallForm.m_cancelled) throw new InstallException(m_NorbeviaLinkResource.GetString("InstallCancelled", m_CultureInfo));
                }
                else
                {
                    MessageBox.Show(m_NorbeviaLinkResource.GetString("NoInstalledRevit", m_CultureInfo),
                               m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));

                    throw new InstallException(m_NorbeviaLinkResource.GetString("InstallCancelled", m_CultureInfo));
                }
            }
            catch (InstallException e)
            {
                // InstallException instances, including both cancel cases above, pass through
                // unchanged. Any other exception is shown to the user and replaced by a localized
                // InstallException.
                throw e;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
                throw new InstallException(m_NorbeviaLinkResource.GetString("ErrorMessage", m_CultureInfo));
            }
            finally
            {
                // Clearing the field means the BeforeRollback handler finds no form once Install
                // has returned or thrown.
                m_InstallForm = null;
            }
        }                

        /// <summary>
        /// Rollback
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Rollback(IDictionary stateSaver)
        {
            base.Rollback(stateSaver);

            try
            {
                // Any error raised inside Cleanup is reported to the caller as a localized
                // InstallException.
                Cleanup(false);
            }
            catch (System.Exception)
            {
                throw new InstallException(m_NorbeviaLinkResource.GetString("ErrorMessage", m_CultureInfo));
            }
        }

        /// <summary>
        /// Uninstall
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Uninstall(IDictionary stateSaver)
        {
            base.Uninstall(stateSaver);

            try
            {
                // Passing true makes Cleanup show the list of removed versions after deleting the
                // registry key.
                Cleanup(true);
            }
            catch (System.Exception)
            {
                throw new InstallException(m_NorbeviaLinkResource.GetString("ErrorMessage", m_CultureInfo));
            }
        }

        /// <summary>
        /// Commit
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) 
        {
            // Owned components are disposed only on an explicit Dispose call, not when disposing
            // is false.
            if( disposing ) 
            {
                if( components != null ) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        
        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.BeforeRollback += new System.Configuration.Install.InstallEventHandler(this.DalnoRa1_BeforeRollback);
        }
        #endregion

        private void DalnoRa1_BeforeRollback(object sender, InstallEventArgs e)
        {
            // cancel form
            // roll back
            InstallForm installform = m_InstallForm;
            // Only a form still referenced by m_InstallForm is marked cancelled and closed; a null
            // field makes this handler do nothing.
            if (installform != null)
            {
                installform.m_cancelled = true;
                m_InstallForm.Close();
            }
        }
    }

    /// <summary>
    /// The numeric values of the three members are fixed explicitly as 0, 1 and 2.
    /// </summary>
    public enum State
    {
        Country = 0,
        Language = 1,
        Unknown = 2
    };
}
