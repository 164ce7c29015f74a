/*
 * Runs a three-page install wizard: the user checks installed product versions, confirms a
 * country, and accepts a licence, and the form then writes add-in command entries and registry
 * values for each checked version. The constructor reads the install folder and culture from the
 * registry. The Load handler builds the version grid from RegistryInfo, reads the country and
 * language lists from an ini file in the install folder, and shows the version page. The Show
 * methods swap the visible panel as the Next and Back buttons step through the pages. Accept or a
 * confirmed Cancel closes the form, and m_cancelled tells the caller whether the install ended
 * early.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace DalnoRa
{
    /// <summary>
    /// InstallForm
    /// </summary>
    public class InstallForm : Form
    {
        #region Members
        /// <summary>
        /// Grid columns are created in InitializeDataGridColumn rather than in the designer code,
        /// so they are null until the Load handler finds installed versions.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsSelectedColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ProductNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn LocationColumn;
        /// <summary>
        /// Read by the caller after the form closes. It becomes true after a confirmed cancel or
        /// after Accept throws; a clean Accept leaves it false.
        /// </summary>
        public bool m_cancelled;
        /// <summary>
        /// Shared by the grid binding, the checkbox handler and Accept. Row i of the grid is
        /// element i of this list, and ticking a checkbox writes IsSelected straight onto that
        /// element.
        /// </summary>
        private List<InstallMap> installMapListSource;

        /// <summary>
        /// Both lists are filled by GetCountryLanguageList. Language entries reuse CountryInfo with
        /// only CountryName and LCID set.
        /// </summary>
        private List<CountryInfo> m_pCountryInfoList;
        private List<CountryInfo> m_pLanguageInfoList;

        /// <summary>
        /// Licence file name relative to the License folder. It is set whenever the country combo
        /// selection changes.
        /// </summary>
        private string m_EULAFileName;
        /// <summary>
        /// Used as a plain string prefix for every file path (ini, image, licence, dll), so the
        /// registry value must end with a path separator.
        /// </summary>
        private string m_NorbeviaLinkInstallPath;
        private int m_NorbeviaLinkLanguageLCID;

        /// <summary>
        /// String lookups use m_CultureInfo, so texts follow the installer language stored in the
        /// registry rather than the thread culture.
        /// </summary>
        private System.Resources.ResourceManager m_NorbeviaLinkResource;
        private System.Globalization.CultureInfo m_CultureInfo;
        /// <summary>
        /// 필수
        /// </summary>
        private System.ComponentModel.Container components = null;


        private PictureBox VersionSelectPictureBox;
        private Label VersionSelectCaptionlabel;
        private Label CountrySelectCaptionLabel;
        private Panel VER_Panel;
        private Button VerSelectBackBotton;
        private Label VersionSelectSubCap;
        private DataGridView VersionSelectDataGridView;
        private Button NextButtonVersion;
        private Button VER_Cancel;
        private Panel EULAPanel;
        private Label EULASubCap;
        private Button LA_Cancel;
        private Button Acceptbutton;
        private Label VerionSelectNoteLabel;
        private Button EULABackButton;
        private RichTextBox EULARichTextBox;
        private Label CountrySelectSubCap;
        private Button BackButtonCountrySelect;
        private ComboBox CountrySeleceComboBox;
        private Label CountrySelectLabel;
        private Button NextButtonCountrySelect;
        private Label LanguageSelectLabel;
        private Button LOC_Cancel;
        private ComboBox LanguageSelectComboBox;
        private Panel SelectCountryPanel;
        private Label EULACapLabel;
        #endregion

        #region Ctor, Dtor, Init
        /// <summary>
        /// 생성자
        /// </summary>
        public InstallForm()
        {
            // On any failure the partly built form is disposed before rethrowing, so the caller
            // gets the exception without a half-initialised window.
            try
            {
                InitializeComponent();

                //resource manager
                m_NorbeviaLinkResource = new ResourceManager(
                    "DalnoRa.NorbeviaLinkInstallResourceFile",
                    System.Reflection.Assembly.GetExecutingAssembly());

                //culture info
                m_CultureInfo = new CultureInfo(
                    Convert.ToInt32(RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallerLanguage")));

                m_NorbeviaLinkInstallPath = RegistryInfo.GetParaFromNorbeviaLinkRegKey("InstallLocation");

                m_pLanguageInfoList = new List<CountryInfo>();
                m_pCountryInfoList = new List<CountryInfo>();

                m_cancelled = false;
                // InitializeComponent has already subscribed InstallForm_Load, so on Load the page
                // setup runs first and FormLoaded's Activate runs after it.
                Load += new EventHandler(this.FormLoaded);

            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// component dispose
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Standard dispose pattern; the finally makes sure the base form releases its handle
            // even if disposing the component container throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region public function
        /// <summary>
        /// Method to Initialize datagridview column and datasource
        /// </summary>
        private void InitializeDataGridColumn()
        {

            // Columns are bound by DataPropertyName to the InstallMap properties, and
            // AutoGenerateColumns is off so no extra columns appear.
            IsSelectedColumn = new DataGridViewCheckBoxColumn();
            ProductNameColumn = new DataGridViewTextBoxColumn();
            LocationColumn = new DataGridViewTextBoxColumn();

            //Below code to setup and initialize datagridview  
            VersionSelectDataGridView.AutoGenerateColumns = false;
            VersionSelectDataGridView.Columns.AddRange(
            new DataGridViewColumn[] {IsSelectedColumn,
                                                        ProductNameColumn,
                                                        LocationColumn});

            IsSelectedColumn.HeaderText = "";
            IsSelectedColumn.DataPropertyName = "IsSelected";
            IsSelectedColumn.Name = "IsSelectedColumn";
            // The three widths split the grid 1/6, 1/3 and 1/2. For a 600-pixel grid that is 100 +
            // 200 + 300, and integer division can leave a few pixels over for other widths.
            IsSelectedColumn.Width = VersionSelectDataGridView.Width / 6;

            ProductNameColumn.HeaderText = "";
            ProductNameColumn.DataPropertyName = "ProductName";
            ProductNameColumn.Name = "Product Name";
            ProductNameColumn.Width = VersionSelectDataGridView.Width / 3;
            ProductNameColumn.ReadOnly = true;

            LocationColumn.HeaderText = "";
            LocationColumn.DataPropertyName = "Location";
            LocationColumn.Name = "Location";
            LocationColumn.Width = VersionSelectDataGridView.Width / 2;
            LocationColumn.ReadOnly = true;

            // Set last, once every column has its DataPropertyName, so the columns bind.
            VersionSelectDataGridView.DataSource = installMapListSource;
        }

        /// <summary>
        /// Method to Initialize PictureBox
        /// </summary>
        private void InitializePictureBox()
        {
            // The Bitmap constructor throws if the file is missing. Nothing here catches that, so
            // it leaves through the Load handler.
            var VersionSelectFilenName = m_NorbeviaLinkInstallPath + "Image\\RevitStrucTW_install_bnr.bmp";
            Bitmap bitMap = new Bitmap(VersionSelectFilenName);

            VersionSelectPictureBox.Image = bitMap;
            VersionSelectPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
        }

        /// <summary>
        /// Method to read country and language info file.
        /// </summary>
        /// <param name="CountryInfoList"></param>
        /// <param name="LanguageInfoList"></param>
        /// <param name="filename"></param>
        private
        void GetCountryLanguageList(List<CountryInfo> CountryInfoList, List<CountryInfo> LanguageInfoList, string filename)
        {
            string line;
            // Lines before the first [Country] or [Language] header are ignored because the state
            // starts as Unknown.
            var state = State.Unknown;
            System.IO.StreamReader file = null;

            try
            {
                file = new System.IO.StreamReader(filename);

                Regex RE_Caption = new Regex(@"^\s*\[(?<caption>.*)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                while ((line = file.ReadLine()) != null)
                {
                    // Header names are compared case-sensitively; the regex IgnoreCase option has
                    // no effect on them. A bracketed line with any other name does not switch
                    // state and is parsed as a data line of the current section.
                    if (RE_Caption.Match(line).Success)
                    {
                        if (0 == String.Compare(RE_Caption.Match(line).Result("${caption}"), "Country"))
                        {
                            state = State.Country;
                            continue;
                        }
                        else if (0 == String.Compare(RE_Caption.Match(line).Result("${caption}"), "Language"))
                        {
                            state = State.Language;
                            continue;
                        }
                    }

                    if (State.Country == state)
                    {
                        // A line with too few tab fields, such as a blank line inside a section,
                        // or a non-numeric LCID throws. That stops the whole read and falls
                        // through to the defaults in the catch.
                        CountryInfoList.Add(GetCountryInfoFromLine(line));

                    }
                    else if (State.Language == state)
                    {
                        LanguageInfoList.Add(GetLanguageInfoFromLine(line));
                    }
                }

                // An empty section is treated like a read error, so the form always ends up with
                // at least one country and one language.
                if (0 == CountryInfoList.Count || 0 == LanguageInfoList.Count)
                {
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                // The defaults are appended to whatever entries were added before the failure.
                ReadFileErrorHanle(CountryInfoList, LanguageInfoList);
            }
            finally
            {
                if (null != file)
                    file.Close();
            }
        }

        /// <summary>
        /// Method to create default info list when read file error.
        /// </summary>
        private
        void ReadFileErrorHanle(List<CountryInfo> CountryInfoList, List<CountryInfo> LanguageInfoList)
        {
            // A single default country and language, so the combo and licence page still have
            // something to show.
            var countryinfo = new CountryInfo();
            countryinfo.CountryName = "United States";
            countryinfo.LanguageFile = "US Canada.rtf";
            CountryInfoList.Add(countryinfo);

            var languageinfo = new CountryInfo();
            languageinfo.CountryName = "English";
            languageinfo.LCID = 1033;
            LanguageInfoList.Add(languageinfo);
        }

        /// <summary>
        /// Method to create country list
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private
        CountryInfo GetCountryInfoFromLine(string line)
        {
            var countryInfo = new CountryInfo();

            // Country lines hold four tab-separated fields: name, hex LCID, decimal LCID, licence
            // file. For example, "Korea\t0412\t1042\tKorea.rtf" gives CountryName "Korea", LCIDHex
            // "0412", LCID 1042 and LanguageFile "Korea.rtf".
            string[] words = line.Split('\t');
            countryInfo.CountryName = words[0].Trim();
            countryInfo.LCIDHex = words[1].Trim();
            countryInfo.LCID = Convert.ToInt32(words[2].Trim());
            countryInfo.LanguageFile = words[3].Trim();

            return countryInfo;
        }

        /// <summary>
        /// Method to create language list
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private
        CountryInfo GetLanguageInfoFromLine(string line)
        {
            var languageInfo = new CountryInfo();

            // Language lines hold two tab-separated fields, name and decimal LCID. Any further
            // fields are ignored.
            string[] words = line.Split('\t');
            languageInfo.CountryName = words[0].Trim();
            languageInfo.LCID = Convert.ToInt32(words[1].Trim());
            languageInfo.LCIDHex = "";
            languageInfo.LanguageFile = "";

            return languageInfo;
        }

        /// <summary>
        /// Method to initialize comboboxes.
        /// </summary>
        private void ComboBoxInitialize()
        {
            string strInstallInfoFile;
            int iFindfileIndex = 0;

            strInstallInfoFile = m_NorbeviaLinkInstallPath + "NorbeviaLinkInstall.ini";
            // Binding the list below selects its first item, which raises SelectedIndexChanged and
            // sets m_EULAFileName even when no entry matches the loop below.
            GetCountryLanguageList(m_pCountryInfoList, m_pLanguageInfoList, strInstallInfoFile);

            CountrySeleceComboBox.DataSource = m_pCountryInfoList;
            CountrySeleceComboBox.DisplayMember = "CountryName";

            // Preselects the first country whose decimal LCID equals the installer culture.
            // Because Load disables this combo, this choice decides which licence is shown.
            for (iFindfileIndex = 0; iFindfileIndex < m_pCountryInfoList.Count; iFindfileIndex++)
            {
                if (m_CultureInfo.LCID == m_pCountryInfoList[iFindfileIndex].LCID)
                {
                    CountrySeleceComboBox.SelectedItem = m_pCountryInfoList[iFindfileIndex];
                    break;
                }
            }
        }

        #endregion

        #region private
        /// <summary>
        /// event handler to show form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private
        void FormLoaded(object sender, System.EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// Method to show product version panel.
        /// </summary>
        private void ShowVersion()
        {
            // Each Show method makes exactly one panel and its caption visible and hides the other
            // two, then focuses that page's forward button.
            VER_Panel.Visible = true;
            VersionSelectCaptionlabel.Visible = true;

            SelectCountryPanel.Visible = false;
            CountrySelectCaptionLabel.Visible = false;

            EULAPanel.Visible = false;
            EULACapLabel.Visible = false;

            NextButtonVersion.Focus();
        }

        /// <summary>
        /// Method to show country panel.
        /// </summary>
        private void ShowCountry()
        {
            VER_Panel.Visible = false;
            VersionSelectCaptionlabel.Visible = false;

            SelectCountryPanel.Visible = true;
            CountrySelectCaptionLabel.Visible = true;

            EULAPanel.Visible = false;
            EULACapLabel.Visible = false;

            NextButtonCountrySelect.Focus();
        }

        /// <summary>
        /// Method to show eula panel
        /// </summary>
        private void ShowEULA()
        {
            VER_Panel.Visible = false;
            VersionSelectCaptionlabel.Visible = false;

            SelectCountryPanel.Visible = false;
            CountrySelectCaptionLabel.Visible = false;

            EULAPanel.Visible = true;
            EULACapLabel.Visible = true;

            Acceptbutton.Focus();
        }

        /// <summary>
        /// Component Designer
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
            this.VersionSelectPictureBox = new System.Windows.Forms.PictureBox();
            this.VersionSelectCaptionlabel = new System.Windows.Forms.Label();
            this.CountrySelectCaptionLabel = new System.Windows.Forms.Label();
            this.EULACapLabel = new System.Windows.Forms.Label();
            this.VER_Panel = new System.Windows.Forms.Panel();
            this.VerSelectBackBotton = new System.Windows.Forms.Button();
            this.VersionSelectSubCap = new System.Windows.Forms.Label();
            this.VersionSelectDataGridView = new System.Windows.Forms.DataGridView();
            this.VerionSelectNoteLabel = new System.Windows.Forms.Label();
            this.VER_Cancel = new System.Windows.Forms.Button();
            this.NextButtonVersion = new System.Windows.Forms.Button();
            this.EULAPanel = new System.Windows.Forms.Panel();
            this.EULASubCap = new System.Windows.Forms.Label();
            this.LA_Cancel = new System.Windows.Forms.Button();
            this.Acceptbutton = new System.Windows.Forms.Button();
            this.EULABackButton = new System.Windows.Forms.Button();
            this.EULARichTextBox = new System.Windows.Forms.RichTextBox();
            this.CountrySelectSubCap = new System.Windows.Forms.Label();
            this.BackButtonCountrySelect = new System.Windows.Forms.Button();
            this.CountrySeleceComboBox = new System.Windows.Forms.ComboBox();
            this.CountrySelectLabel = new System.Windows.Forms.Label();
            this.NextButtonCountrySelect = new System.Windows.Forms.Button();
            this.LanguageSelectLabel = new System.Windows.Forms.Label();
            this.LOC_Cancel = new System.Windows.Forms.Button();
            this.LanguageSelectComboBox = new System.Windows.Forms.ComboBox();
            this.SelectCountryPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.VersionSelectPictureBox)).BeginInit();
            this.VER_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VersionSelectDataGridView)).BeginInit();
            this.EULAPanel.SuspendLayout();
            this.SelectCountryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // VersionSelectPictureBox
            // 
            resources.ApplyResources(this.VersionSelectPictureBox, "VersionSelectPictureBox");
            this.VersionSelectPictureBox.Name = "VersionSelectPictureBox";
            this.VersionSelectPictureBox.TabStop = false;
            // 
            // VersionSelectCaptionlabel
            // 
            this.VersionSelectCaptionlabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.VersionSelectCaptionlabel, "VersionSelectCaptionlabel");
            this.VersionSelectCaptionlabel.Name = "VersionSelectCaptionlabel";
            // 
            // CountrySelectCaptionLabel
            // 
            this.CountrySelectCaptionLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.CountrySelectCaptionLabel, "CountrySelectCaptionLabel");
            this.CountrySelectCaptionLabel.Name = "CountrySelectCaptionLabel";
            // 
            // EULACapLabel
            // 
            this.EULACapLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.EULACapLabel, "EULACapLabel");
            this.EULACapLabel.Name = "EULACapLabel";
            // 
            // VER_Panel
            // 
            this.VER_Panel.Controls.Add(this.VerSelectBackBotton);
            this.VER_Panel.Controls.Add(this.VersionSelectSubCap);
            this.VER_Panel.Controls.Add(this.VersionSelectDataGridView);
            this.VER_Panel.Controls.Add(this.VerionSelectNoteLabel);
            this.VER_Panel.Controls.Add(this.VER_Cancel);
            this.VER_Panel.Controls.Add(this.NextButtonVersion);
            resources.ApplyResources(this.VER_Panel, "VER_Panel");
            this.VER_Panel.Name = "VER_Panel";
            // 
            // VerSelectBackBotton
            // 
            resources.ApplyResources(this.VerSelectBackBotton, "VerSelectBackBotton");
            this.VerSelectBackBotton.Name = "VerSelectBackBotton";
            this.VerSelectBackBotton.UseVisualStyleBackColor = true;
            // 
            // VersionSelectSubCap
            // 
            resources.ApplyResources(this.VersionSelectSubCap, "VersionSelectSubCap");
            this.VersionSelectSubCap.BackColor = System.Drawing.SystemColors.Control;
            this.VersionSelectSubCap.Name = "VersionSelectSubCap";
            // 
            // VersionSelectDataGridView
            // 
            this.VersionSelectDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.VersionSelectDataGridView, "VersionSelectDataGridView");
            this.VersionSelectDataGridView.Name = "VersionSelectDataGridView";
            this.VersionSelectDataGridView.RowTemplate.Height = 24;
            this.VersionSelectDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.VersionSelectDataGridView_CellValueChanged);
            this.VersionSelectDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.VersionSelectDataGridView_CurrentCellDirtyStateChanged);
            // 
            // VerionSelectNoteLabel
            // 
            resources.ApplyResources(this.VerionSelectNoteLabel, "VerionSelectNoteLabel");
            this.VerionSelectNoteLabel.Name = "VerionSelectNoteLabel";
            // 
            // VER_Cancel
            // 
            resources.ApplyResources(this.VER_Cancel, "VER_Cancel");
            this.VER_Cancel.Name = "VER_Cancel";
            this.VER_Cancel.UseVisualStyleBackColor = true;
            this.VER_Cancel.Click += new System.EventHandler(this.CancelInstall);
            // 
            // NextButtonVersion
            // 
            resources.ApplyResources(this.NextButtonVersion, "NextButtonVersion");
            this.NextButtonVersion.Name = "NextButtonVersion";
            this.NextButtonVersion.UseVisualStyleBackColor = true;
            this.NextButtonVersion.Click += new System.EventHandler(this.NextButtonVersion_Click);
            // 
            // EULAPanel
            // 
            this.EULAPanel.Controls.Add(this.EULASubCap);
            this.EULAPanel.Controls.Add(this.LA_Cancel);
            this.EULAPanel.Controls.Add(this.Acceptbutton);
            this.EULAPanel.Controls.Add(this.EULABackButton);
            this.EULAPanel.Controls.Add(this.EULARichTextBox);
            resources.ApplyResources(this.EULAPanel, "EULAPanel");
            this.EULAPanel.Name = "EULAPanel";
            // 
            // EULASubCap
            // 
            resources.ApplyResources(this.EULASubCap, "EULASubCap");
            this.EULASubCap.BackColor = System.Drawing.SystemColors.Control;
            this.EULASubCap.Name = "EULASubCap";
            // 
            // LA_Cancel
            // 
            resources.ApplyResources(this.LA_Cancel, "LA_Cancel");
            this.LA_Cancel.Name = "LA_Cancel";
            this.LA_Cancel.UseVisualStyleBackColor = true;
            this.LA_Cancel.Click += new System.EventHandler(this.CancelInstall);
            // 
            // Acceptbutton
            // 
            resources.ApplyResources(this.Acceptbutton, "Acceptbutton");
            this.Acceptbutton.Name = "Acceptbutton";
            this.Acceptbutton.UseVisualStyleBackColor = true;
            this.Acceptbutton.Click += new System.EventHandler(this.Acceptbutton_Click);
            // 
            // EULABackButton
            // 
            resources.ApplyResources(this.EULABackButton, "EULABackButton");
            this.EULABackButton.Name = "EULABackButton";
            this.EULABackButton.UseVisualStyleBackColor = true;
            this.EULABackButton.Click += new System.EventHandler(this.EULABackButton_Click);
            // 
            // EULARichTextBox
            // 
            resources.ApplyResources(this.EULARichTextBox, "EULARichTextBox");
            this.EULARichTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.EULARichTextBox.Name = "EULARichTextBox";
            this.EULARichTextBox.ReadOnly = true;
            // 
            // CountrySelectSubCap
            // 
            resources.ApplyResources(this.CountrySelectSubCap, "CountrySelectSubCap");
            this.CountrySelectSubCap.BackColor = System.Drawing.SystemColors.Control;
            this.CountrySelectSubCap.Name = "CountrySelectSubCap";
            // 
            // BackButtonCountrySelect
            // 
            resources.ApplyResources(this.BackButtonCountrySelect, "BackButtonCountrySelect");
            this.BackButtonCountrySelect.Name = "BackButtonCountrySelect";
            this.BackButtonCountrySelect.UseVisualStyleBackColor = true;
            this.BackButtonCountrySelect.Click += new System.EventHandler(this.BackButtonCountrySelect_Click);
            // 
            // CountrySeleceComboBox
            // 
            resources.ApplyResources(this.CountrySeleceComboBox, "CountrySeleceComboBox");
            this.CountrySeleceComboBox.FormattingEnabled = true;
            this.CountrySeleceComboBox.Name = "CountrySeleceComboBox";
            this.CountrySeleceComboBox.Sorted = true;
            this.CountrySeleceComboBox.SelectedIndexChanged += new System.EventHandler(this.CountrySeleceComboBox_SelectedIndexChanged);
            // 
            // CountrySelectLabel
            // 
            resources.ApplyResources(this.CountrySelectLabel, "CountrySelectLabel");
            this.CountrySelectLabel.Name = "CountrySelectLabel";
            // 
            // NextButtonCountrySelect
            // 
            resources.ApplyResources(this.NextButtonCountrySelect, "NextButtonCountrySelect");
            this.NextButtonCountrySelect.Name = "NextButtonCountrySelect";
            this.NextButtonCountrySelect.UseVisualStyleBackColor = true;
            this.NextButtonCountrySelect.Click += new System.EventHandler(this.NextButtonCountrySelect_Click);
            // 
            // LanguageSelectLabel
            // 
            resources.ApplyResources(this.LanguageSelectLabel, "LanguageSelectLabel");
            this.LanguageSelectLabel.BackColor = System.Drawing.Color.Transparent;
            this.LanguageSelectLabel.Name = "LanguageSelectLabel";
            // 
            // LOC_Cancel
            // 
            resources.ApplyResources(this.LOC_Cancel, "LOC_Cancel");
            this.LOC_Cancel.Name = "LOC_Cancel";
            this.LOC_Cancel.UseVisualStyleBackColor = true;
            this.LOC_Cancel.Click += new System.EventHandler(this.CancelInstall);
            // 
            // LanguageSelectComboBox
            // 
            resources.ApplyResources(this.LanguageSelectComboBox, "LanguageSelectComboBox");
            this.LanguageSelectComboBox.FormattingEnabled = true;
            this.LanguageSelectComboBox.Name = "LanguageSelectComboBox";
            this.LanguageSelectComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageSelectComboBox_SelectedIndexChanged);
            // 
            // SelectCountryPanel
            // 
            this.SelectCountryPanel.Controls.Add(this.LanguageSelectComboBox);
            this.SelectCountryPanel.Controls.Add(this.LOC_Cancel);
            this.SelectCountryPanel.Controls.Add(this.LanguageSelectLabel);
            this.SelectCountryPanel.Controls.Add(this.NextButtonCountrySelect);
            this.SelectCountryPanel.Controls.Add(this.CountrySelectLabel);
            this.SelectCountryPanel.Controls.Add(this.CountrySeleceComboBox);
            this.SelectCountryPanel.Controls.Add(this.BackButtonCountrySelect);
            this.SelectCountryPanel.Controls.Add(this.CountrySelectSubCap);
            resources.ApplyResources(this.SelectCountryPanel, "SelectCountryPanel");
            this.SelectCountryPanel.Name = "SelectCountryPanel";
            // 
            // InstallForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.CountrySelectCaptionLabel);
            this.Controls.Add(this.VersionSelectCaptionlabel);
            this.Controls.Add(this.EULACapLabel);
            this.Controls.Add(this.VersionSelectPictureBox);
            this.Controls.Add(this.SelectCountryPanel);
            this.Controls.Add(this.VER_Panel);
            this.Controls.Add(this.EULAPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallForm";
            this.ShowIcon = false;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.InstallForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.VersionSelectPictureBox)).EndInit();
            this.VER_Panel.ResumeLayout(false);
            this.VER_Panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VersionSelectDataGridView)).EndInit();
            this.EULAPanel.ResumeLayout(false);
            this.EULAPanel.PerformLayout();
            this.SelectCountryPanel.ResumeLayout(false);
            this.SelectCountryPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region event
        /// <summary>
        /// Reconfigures the country page for a single language: it hides the language controls,
        /// moves the country controls up and locks the country combo.
        /// </summary>
        private void InstallForm_Load(object sender, EventArgs e)
        {
            m_NorbeviaLinkLanguageLCID = 1033;

            this.LanguageSelectLabel.Visible = false;
            this.LanguageSelectComboBox.Visible = false;

            this.CountrySelectLabel.Location = new System.Drawing.Point(53, 129);
            this.CountrySeleceComboBox.Location = new System.Drawing.Point(152, 126);
            this.CountrySelectSubCap.Text = m_NorbeviaLinkResource.GetString("CountrySelectSubCapOneLanguage");
            this.CountrySeleceComboBox.Enabled = false;

            TopLevel = true;

            VersionSelectDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            // Columns, combo boxes, picture and first page are set up only when a version map
            // comes back non-null; otherwise the form keeps its designer layout.
            var installedVersionMap = RegistryInfo.GetInstallPath();

            installMapListSource = RegistryInfo.CreateInstallMapList(installedVersionMap);
            if (null != installedVersionMap)
            {
                InitializeDataGridColumn();
                ComboBoxInitialize();

                InitializePictureBox();
                ShowVersion();
            }
        }

        private
        void NextButtonVersion_Click(object sender, EventArgs e)
        {
            ShowCountry();
        }

        private
        void VersionSelectDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // To catch the check event imidiately when the current cell dirty state is changed.
            // reference: http://www.codeproject.com/Questions/55621/DataGridView-CheckBoxCell-problem

            // forse to commit check event
            if (VersionSelectDataGridView.IsCurrentCellDirty)
            {
                // Committing at once makes a checkbox click raise CellValueChanged immediately,
                // instead of only when the cell loses focus, so the Next button updates as the
                // user clicks.
                VersionSelectDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private
        void VersionSelectDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            /// check event 처리
            /// IsSelected가 true인 Row가 하나라도 있으며, Next 버튼을 활성화.

            for (int i = 0; installMapListSource.Count > i; i++)
            {
                // Next stays enabled while at least one row is checked. For example, with three
                // rows and only row 2 ticked, the loop returns on i = 1; unticking it falls
                // through to disable the button.
                var installMap = installMapListSource[i];
                if (installMap.IsSelected)
                {
                    NextButtonVersion.Enabled = true;
                    return;
                }
            }
            NextButtonVersion.Enabled = false;
        }

        private
        void CountrySeleceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedCountry = (CountryInfo)CountrySeleceComboBox.SelectedItem;
            // The licence page shows the selected country's licence file.
            m_EULAFileName = selectedCountry.LanguageFile;
        }

        private
        void NextButtonCountrySelect_Click(object sender, EventArgs e)
        {
            // The licence page is shown before the file loads. If loading throws, the page stays
            // up with whatever text the box already held.
            ShowEULA();

            string filename = m_NorbeviaLinkInstallPath + "License\\" + m_EULAFileName;

            try
            {
                EULARichTextBox.LoadFile(filename);
            }
            catch (Exception except)
            {
            }
        }

        private
        void BackButtonCountrySelect_Click(object sender, EventArgs e)
        {
            ShowVersion();
        }

        private
        void EULABackButton_Click(object sender, EventArgs e)
        {
            ShowCountry();
        }

        private
        void Acceptbutton_Click(object sender, EventArgs e)
        {
            try
            {
                // The CultureId string comes from the resource set for the installer culture and
                // is written before any per-version work.
                RegistryInfo.AddValueToNorbeviaLinkKey
                    ("CultureId", m_NorbeviaLinkResource.GetString("CultureId", m_CultureInfo));

                for (int i = 0; i < installMapListSource.Count; i++)
                {
                    var installMap = installMapListSource[i];
                    // Only checked rows produce add-in files and registry entries.
                    if (!installMap.IsSelected)
                        continue;

                    // Two commands, export and update, point at the same dll in the install folder
                    // and are written together into one add-in.
                    var exCmdExportCommandInfo = new Command();
                    exCmdExportCommandInfo.m_name = m_NorbeviaLinkResource.GetString("ECNameExport", m_CultureInfo);
                    exCmdExportCommandInfo.m_guid = "cc238891-3e58-45f6-92f3-b0def17a0370";
                    exCmdExportCommandInfo.m_fullClassname = "MIT.ExCmdRvt2Gen";
                    exCmdExportCommandInfo.m_assemblyName = m_NorbeviaLinkInstallPath + "RevitToMgt.dll";

                    var exCmdUpdateCommandInfo = new Command();
                    exCmdUpdateCommandInfo.m_name = m_NorbeviaLinkResource.GetString("ECNameUpdate", m_CultureInfo);
                    exCmdUpdateCommandInfo.m_guid = "cc238891-3e58-45f6-92f3-b0def17a0379";
                    exCmdUpdateCommandInfo.m_fullClassname = "MIT.ExCmdGen2Rvt";
                    exCmdUpdateCommandInfo.m_assemblyName = m_NorbeviaLinkInstallPath + "RevitToMgt.dll";

                    var revitAddin = new RevitAddin();
                    revitAddin.AddCommand(exCmdExportCommandInfo);
                    revitAddin.AddCommand(exCmdUpdateCommandInfo);

                    revitAddin.WriteAddin();

                    // The value name numbers rows by list position, not by selection count. With
                    // rows 0 and 2 checked, the keys are InstalledVersion_1 and
                    // InstalledVersion_3.
                    RegistryInfo.AddValueToNorbeviaLinkKey
                        ("InstalledVersion_" + (i + 1).ToString(),
                        installMap.ProductName);
                }
            }
            catch (Exception except)
            {
                // Any exception stops the loop, so versions handled before it keep their files and
                // registry values. The error is shown and the install is marked cancelled.
                Debug.WriteLine(except.ToString());

                MessageBox.Show(
                    m_NorbeviaLinkResource.GetString("ErrorMessage", m_CultureInfo),
                    m_NorbeviaLinkResource.GetString("BoxTitle", m_CultureInfo));

                this.m_cancelled = true;
            }
            
            // Reached on both success and failure, so Accept always ends the wizard.
            Close();
        }

        private
        void LanguageSelectComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedLanguage = (CountryInfo)LanguageSelectComboBox.SelectedItem;
        }

        private
        void CancelInstall(object sender, System.EventArgs e)
        {
            // All three pages' Cancel buttons share this handler. Answering No leaves the form
            // open on the current page.
            try
            {
                var caption = m_NorbeviaLinkResource.GetString("FormCaption", m_CultureInfo);
                var text = m_NorbeviaLinkResource.GetString("ConfirmCancel", m_CultureInfo);

                if (DialogResult.Yes == MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo))
                {
                    m_cancelled = true;
                    Close();
                }
            }
            catch (Exception except)
            {
                // An exception here, for example from a resource lookup, is only logged, and the
                // form stays open.
                Debug.WriteLine(except.ToString());
            }
        }
        #endregion
    }
}
