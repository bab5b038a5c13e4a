using System.Drawing;
using System.Windows.Forms;
using WeakPasswords.Controls;
using WeakPasswords.Properties;

namespace WeakPasswords
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        private Panel headerPanel;
        private Label headerToolLabel;
        private Button closeButton;
        private Panel progressPanel;
        private Label progressLabel_ChooseDomain;
        private Label progressLabel_CheckRequirements;
        private Label progressLabel_ChooseHowLong;
        private Label progressLabel_Scan;
        private Label progressLabel_Results;
        private Label initialLoading;
        private Panel displayPanel;
        private Button nextButton;
        private Button textedBackButton;
        private Button noTextBackButton;

        private Panel sizingToolStarterPanel;
        private Panel sizingToolDescriptionPanel;
        private Label sizingToolDescriptionLabel;
        private Label licenseAgreementLabel;
        private WebBrowser eulaWebBrowser;

        private Panel sizingToolChooseDCPanel;
        private Panel sizingToolChooseDomainWhitePanel;
        private Label label_Domain;
        private TextBox sizingToolDomainTextBox;
        private PictureBox showADTreePictureBox;
        private LinkLabel label_ChooseDC;
        private Label label_CalculatingNumberOfDCs;
        private Panel sizingToolDescribeTestsPanel;
        private Label label_DescribeTests;
        private PictureBox pictureBox_SizingToolCheckingRequirements;
        private Label label_CheckingRequirements;
        private Button button_SizingToolClose;

        private Panel sizingToolChooseHowLongPanel;
        private Panel sizingToolHowLongWhitePanel;
        private Label label_HowLong;
        private FlatComboBox chooseHowLongDropList;
        private Panel sizingToolRunningDescriptionPanel;
        private Label label_RunningDescription;
        private Panel panelTimer;
        private Label downCounterLabel;
        private Label label_Days;
        private Label label_Hours;
        private Label label_Minutes;
        private Label label_Seconds;
        private Button stopScanningButton;
        private Timer sizingToolCountDownTimer;

        private Panel sizingToolResultsPanel;
        private Panel sizingToolResultsAreInPanel;
        private Label label_ResultsAreIn;
        private PictureBox downloadResultsPictureBox;
        private Button downloadResultsButton;
        private WebBrowser sizingToolWebBrowser;
        private Label label_ThankYou;
        private Button lastWindowSaveResultsButton;
        private Button lastWindowCloseButton;

        private Panel panelTwo;
        private TextBox starterDomainInput;
        private ToggleButton LocalAdminsToggleButton;
        private LinkLabel OUsOptionsLabel;
        private PictureBox external_Link_PictureBox;
        private PictureBox OUsOptionsPictureBox;
        private Label ComputersNumberLabel;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.headerPanel = new Panel();
            this.headerToolLabel = new Label();
            this.closeButton = new Button();
            this.progressPanel = new Panel();
            this.progressLabel_ChooseDomain = new Label();
            this.progressLabel_CheckRequirements = new Label();
            this.progressLabel_ChooseHowLong = new Label();
            this.progressLabel_Scan = new Label();
            this.progressLabel_Results = new Label();
            this.initialLoading = new Label();
            this.displayPanel = new Panel();
            this.nextButton = new Button();
            this.textedBackButton = new Button();
            this.noTextBackButton = new Button();
            this.sizingToolStarterPanel = new Panel();
            this.sizingToolDescriptionPanel = new Panel();
            this.sizingToolDescriptionLabel = new Label();
            this.licenseAgreementLabel = new Label();
            this.eulaWebBrowser = new WebBrowser();
            this.sizingToolChooseDCPanel = new Panel();
            this.sizingToolChooseDomainWhitePanel = new Panel();
            this.label_Domain = new Label();
            this.sizingToolDomainTextBox = new TextBox();
            this.showADTreePictureBox = new PictureBox();
            this.label_ChooseDC = new LinkLabel();
            this.label_CalculatingNumberOfDCs = new Label();
            this.sizingToolDescribeTestsPanel = new Panel();
            this.label_DescribeTests = new Label();
            this.pictureBox_SizingToolCheckingRequirements = new PictureBox();
            this.label_CheckingRequirements = new Label();
            this.button_SizingToolClose = new Button();
            this.sizingToolChooseHowLongPanel = new Panel();
            this.sizingToolHowLongWhitePanel = new Panel();
            this.label_HowLong = new Label();
            this.chooseHowLongDropList = new FlatComboBox();
            this.sizingToolRunningDescriptionPanel = new Panel();
            this.label_RunningDescription = new Label();
            this.panelTimer = new Panel();
            this.downCounterLabel = new Label();
            this.label_Days = new Label();
            this.label_Hours = new Label();
            this.label_Minutes = new Label();
            this.label_Seconds = new Label();
            this.stopScanningButton = new Button();
            this.sizingToolCountDownTimer = new Timer(this.components);
            this.sizingToolResultsPanel = new Panel();
            this.sizingToolResultsAreInPanel = new Panel();
            this.label_ResultsAreIn = new Label();
            this.downloadResultsPictureBox = new PictureBox();
            this.downloadResultsButton = new Button();
            this.sizingToolWebBrowser = new WebBrowser();
            this.label_ThankYou = new Label();
            this.lastWindowSaveResultsButton = new Button();
            this.lastWindowCloseButton = new Button();
            this.panelTwo = new Panel();
            this.starterDomainInput = new TextBox();
            this.LocalAdminsToggleButton = new ToggleButton();
            this.OUsOptionsLabel = new LinkLabel();
            this.external_Link_PictureBox = new PictureBox();
            this.OUsOptionsPictureBox = new PictureBox();
            this.ComputersNumberLabel = new Label();
            this.headerPanel.SuspendLayout();
            this.progressPanel.SuspendLayout();
            this.displayPanel.SuspendLayout();
            this.sizingToolStarterPanel.SuspendLayout();
            this.sizingToolDescriptionPanel.SuspendLayout();
            this.sizingToolChooseDCPanel.SuspendLayout();
            this.sizingToolChooseDomainWhitePanel.SuspendLayout();
            this.sizingToolDescribeTestsPanel.SuspendLayout();
            this.sizingToolChooseHowLongPanel.SuspendLayout();
            this.sizingToolHowLongWhitePanel.SuspendLayout();
            this.sizingToolRunningDescriptionPanel.SuspendLayout();
            this.panelTimer.SuspendLayout();
            this.sizingToolResultsPanel.SuspendLayout();
            this.sizingToolResultsAreInPanel.SuspendLayout();
            this.panelTwo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showADTreePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SizingToolCheckingRequirements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.downloadResultsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.external_Link_PictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OUsOptionsPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = Color.FromArgb(44, 52, 62);
            this.headerPanel.Controls.Add(this.closeButton);
            this.headerPanel.Controls.Add(this.headerToolLabel);
            this.headerPanel.Location = new Point(0, 0);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.Size = new Size(860, 50);
            this.headerPanel.TabIndex = 0;
            // 
            // headerToolLabel
            // 
            this.headerToolLabel.AutoSize = true;
            this.headerToolLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.headerToolLabel.ForeColor = Color.White;
            this.headerToolLabel.Location = new Point(15, 14);
            this.headerToolLabel.Name = "headerToolLabel";
            this.headerToolLabel.Size = new Size(400, 21);
            this.headerToolLabel.TabIndex = 0;
            this.headerToolLabel.Text = "Falcon Identity Protection Deployment Planner";
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Right;
            this.closeButton.BackColor = Color.FromArgb(44, 52, 62);
            this.closeButton.Cursor = Cursors.Hand;
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.closeButton.ForeColor = Color.White;
            this.closeButton.Location = new Point(815, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(35, 35);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "X";
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // progressPanel
            // 
            this.progressPanel.BackColor = Color.FromArgb(236, 238, 240);
            this.progressPanel.Controls.Add(this.progressLabel_ChooseDomain);
            this.progressPanel.Controls.Add(this.progressLabel_CheckRequirements);
            this.progressPanel.Controls.Add(this.progressLabel_ChooseHowLong);
            this.progressPanel.Controls.Add(this.progressLabel_Scan);
            this.progressPanel.Controls.Add(this.progressLabel_Results);
            this.progressPanel.Location = new Point(0, 50);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new Size(860, 30);
            this.progressPanel.TabIndex = 1;
            this.progressPanel.Visible = false;
            // 
            // progressLabel_ChooseDomain
            // 
            this.progressLabel_ChooseDomain.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.progressLabel_ChooseDomain.Location = new Point(30, 6);
            this.progressLabel_ChooseDomain.Name = "progressLabel_ChooseDomain";
            this.progressLabel_ChooseDomain.Size = new Size(150, 20);
            this.progressLabel_ChooseDomain.TabIndex = 0;
            this.progressLabel_ChooseDomain.Text = "1. Choose domain";
            // 
            // progressLabel_CheckRequirements
            // 
            this.progressLabel_CheckRequirements.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.progressLabel_CheckRequirements.Location = new Point(190, 6);
            this.progressLabel_CheckRequirements.Name = "progressLabel_CheckRequirements";
            this.progressLabel_CheckRequirements.Size = new Size(180, 20);
            this.progressLabel_CheckRequirements.TabIndex = 1;
            this.progressLabel_CheckRequirements.Text = "2. Check requirements";
            // 
            // progressLabel_ChooseHowLong
            // 
            this.progressLabel_ChooseHowLong.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.progressLabel_ChooseHowLong.Location = new Point(380, 6);
            this.progressLabel_ChooseHowLong.Name = "progressLabel_ChooseHowLong";
            this.progressLabel_ChooseHowLong.Size = new Size(160, 20);
            this.progressLabel_ChooseHowLong.TabIndex = 2;
            this.progressLabel_ChooseHowLong.Text = "3. Choose how long";
            // 
            // progressLabel_Scan
            // 
            this.progressLabel_Scan.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.progressLabel_Scan.Location = new Point(550, 6);
            this.progressLabel_Scan.Name = "progressLabel_Scan";
            this.progressLabel_Scan.Size = new Size(120, 20);
            this.progressLabel_Scan.TabIndex = 3;
            this.progressLabel_Scan.Text = "4. Scan";
            // 
            // progressLabel_Results
            // 
            this.progressLabel_Results.Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold);
            this.progressLabel_Results.Location = new Point(680, 6);
            this.progressLabel_Results.Name = "progressLabel_Results";
            this.progressLabel_Results.Size = new Size(120, 20);
            this.progressLabel_Results.TabIndex = 4;
            this.progressLabel_Results.Text = "5. Results";
            // 
            // initialLoading
            // 
            this.initialLoading.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.initialLoading.Location = new Point(0, 80);
            this.initialLoading.Name = "initialLoading";
            this.initialLoading.Size = new Size(860, 440);
            this.initialLoading.TabIndex = 2;
            this.initialLoading.Text = "Loading...";
            this.initialLoading.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // displayPanel
            // 
            this.displayPanel.Controls.Add(this.sizingToolStarterPanel);
            this.displayPanel.Controls.Add(this.sizingToolChooseDCPanel);
            this.displayPanel.Controls.Add(this.sizingToolChooseHowLongPanel);
            this.displayPanel.Controls.Add(this.sizingToolResultsPanel);
            this.displayPanel.Controls.Add(this.panelTwo);
            this.displayPanel.Location = new Point(0, 80);
            this.displayPanel.Name = "displayPanel";
            this.displayPanel.Size = new Size(860, 440);
            this.displayPanel.TabIndex = 3;
            this.displayPanel.Visible = false;
            // 
            // sizingToolStarterPanel
            // 
            this.sizingToolStarterPanel.Controls.Add(this.sizingToolDescriptionPanel);
            this.sizingToolStarterPanel.Controls.Add(this.eulaWebBrowser);
            this.sizingToolStarterPanel.Location = new Point(0, 0);
            this.sizingToolStarterPanel.Name = "sizingToolStarterPanel";
            this.sizingToolStarterPanel.Size = new Size(860, 440);
            this.sizingToolStarterPanel.TabIndex = 0;
            this.sizingToolStarterPanel.Visible = false;
            // 
            // sizingToolDescriptionPanel
            // 
            this.sizingToolDescriptionPanel.BackColor = Color.White;
            this.sizingToolDescriptionPanel.Controls.Add(this.sizingToolDescriptionLabel);
            this.sizingToolDescriptionPanel.Controls.Add(this.licenseAgreementLabel);
            this.sizingToolDescriptionPanel.Location = new Point(0, 0);
            this.sizingToolDescriptionPanel.Name = "sizingToolDescriptionPanel";
            this.sizingToolDescriptionPanel.Size = new Size(860, 440);
            this.sizingToolDescriptionPanel.TabIndex = 0;
            // 
            // sizingToolDescriptionLabel
            // 
            this.sizingToolDescriptionLabel.Font = new Font("Segoe UI", 12F);
            this.sizingToolDescriptionLabel.Location = new Point(40, 40);
            this.sizingToolDescriptionLabel.Name = "sizingToolDescriptionLabel";
            this.sizingToolDescriptionLabel.Size = new Size(780, 300);
            this.sizingToolDescriptionLabel.TabIndex = 0;
            this.sizingToolDescriptionLabel.Text = "The Deployment Planner samples the domain controllers of a domain for the time you choose " +
                "and tells, for each of them, whether it has the CPU, memory and disk that a DC sensor installed on it would need.";
            // 
            // licenseAgreementLabel
            // 
            this.licenseAgreementLabel.AutoSize = true;
            this.licenseAgreementLabel.Cursor = Cursors.Hand;
            this.licenseAgreementLabel.Font = new Font("Segoe UI", 9.75F, FontStyle.Underline);
            this.licenseAgreementLabel.ForeColor = Color.FromArgb(25, 118, 210);
            this.licenseAgreementLabel.Location = new Point(40, 400);
            this.licenseAgreementLabel.Name = "licenseAgreementLabel";
            this.licenseAgreementLabel.Size = new Size(120, 17);
            this.licenseAgreementLabel.TabIndex = 1;
            this.licenseAgreementLabel.Text = "License Agreement";
            this.licenseAgreementLabel.Click += new System.EventHandler(this.licenseAgreementLabel_Click);
            // 
            // eulaWebBrowser
            // 
            this.eulaWebBrowser.Location = new Point(0, 0);
            this.eulaWebBrowser.Name = "eulaWebBrowser";
            this.eulaWebBrowser.Size = new Size(860, 440);
            this.eulaWebBrowser.TabIndex = 1;
            // 
            // sizingToolChooseDCPanel
            // 
            this.sizingToolChooseDCPanel.Controls.Add(this.sizingToolChooseDomainWhitePanel);
            this.sizingToolChooseDCPanel.Controls.Add(this.sizingToolDescribeTestsPanel);
            this.sizingToolChooseDCPanel.Controls.Add(this.pictureBox_SizingToolCheckingRequirements);
            this.sizingToolChooseDCPanel.Controls.Add(this.label_CheckingRequirements);
            this.sizingToolChooseDCPanel.Controls.Add(this.button_SizingToolClose);
            this.sizingToolChooseDCPanel.Location = new Point(0, 0);
            this.sizingToolChooseDCPanel.Name = "sizingToolChooseDCPanel";
            this.sizingToolChooseDCPanel.Size = new Size(860, 440);
            this.sizingToolChooseDCPanel.TabIndex = 1;
            this.sizingToolChooseDCPanel.Visible = false;
            // 
            // sizingToolChooseDomainWhitePanel
            // 
            this.sizingToolChooseDomainWhitePanel.BackColor = Color.White;
            this.sizingToolChooseDomainWhitePanel.Controls.Add(this.label_Domain);
            this.sizingToolChooseDomainWhitePanel.Controls.Add(this.sizingToolDomainTextBox);
            this.sizingToolChooseDomainWhitePanel.Controls.Add(this.showADTreePictureBox);
            this.sizingToolChooseDomainWhitePanel.Controls.Add(this.label_ChooseDC);
            this.sizingToolChooseDomainWhitePanel.Controls.Add(this.label_CalculatingNumberOfDCs);
            this.sizingToolChooseDomainWhitePanel.Location = new Point(0, 0);
            this.sizingToolChooseDomainWhitePanel.Name = "sizingToolChooseDomainWhitePanel";
            this.sizingToolChooseDomainWhitePanel.Size = new Size(860, 200);
            this.sizingToolChooseDomainWhitePanel.TabIndex = 0;
            // 
            // label_Domain
            // 
            this.label_Domain.AutoSize = true;
            this.label_Domain.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.label_Domain.Location = new Point(40, 40);
            this.label_Domain.Name = "label_Domain";
            this.label_Domain.Size = new Size(200, 21);
            this.label_Domain.TabIndex = 0;
            this.label_Domain.Text = "Domain to scan:";
            // 
            // sizingToolDomainTextBox
            // 
            this.sizingToolDomainTextBox.Font = new Font("Segoe UI", 12F);
            this.sizingToolDomainTextBox.Location = new Point(40, 70);
            this.sizingToolDomainTextBox.Name = "sizingToolDomainTextBox";
            this.sizingToolDomainTextBox.Size = new Size(400, 29);
            this.sizingToolDomainTextBox.TabIndex = 1;
            this.sizingToolDomainTextBox.TextChanged += new System.EventHandler(this.sizingToolDomainTextBox_TextChanged);
            // 
            // showADTreePictureBox
            // 
            this.showADTreePictureBox.Cursor = Cursors.Hand;
            this.showADTreePictureBox.Image = Resources.openAD_Sites_PictureBox;
            this.showADTreePictureBox.Location = new Point(40, 115);
            this.showADTreePictureBox.Name = "showADTreePictureBox";
            this.showADTreePictureBox.Size = new Size(24, 24);
            this.showADTreePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.showADTreePictureBox.TabIndex = 2;
            this.showADTreePictureBox.TabStop = false;
            this.showADTreePictureBox.Click += new System.EventHandler(this.showADTreePictureBox_Click);
            // 
            // label_ChooseDC
            // 
            this.label_ChooseDC.AutoSize = true;
            this.label_ChooseDC.Font = new Font("Segoe UI", 9.75F);
            this.label_ChooseDC.Location = new Point(70, 118);
            this.label_ChooseDC.Name = "label_ChooseDC";
            this.label_ChooseDC.Size = new Size(220, 17);
            this.label_ChooseDC.TabIndex = 3;
            this.label_ChooseDC.TabStop = true;
            this.label_ChooseDC.Text = "Choose the domain controllers to scan";
            this.label_ChooseDC.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label_ChooseDC_LinkClicked);
            // 
            // label_CalculatingNumberOfDCs
            // 
            this.label_CalculatingNumberOfDCs.AutoSize = true;
            this.label_CalculatingNumberOfDCs.Font = new Font("Segoe UI", 9.75F);
            this.label_CalculatingNumberOfDCs.Location = new Point(40, 150);
            this.label_CalculatingNumberOfDCs.Name = "label_CalculatingNumberOfDCs";
            this.label_CalculatingNumberOfDCs.Size = new Size(200, 17);
            this.label_CalculatingNumberOfDCs.TabIndex = 4;
            this.label_CalculatingNumberOfDCs.Text = "Calculating number of DCs";
            this.label_CalculatingNumberOfDCs.Visible = false;
            // 
            // sizingToolDescribeTestsPanel
            // 
            this.sizingToolDescribeTestsPanel.BackColor = Color.White;
            this.sizingToolDescribeTestsPanel.Controls.Add(this.label_DescribeTests);
            this.sizingToolDescribeTestsPanel.Location = new Point(0, 200);
            this.sizingToolDescribeTestsPanel.Name = "sizingToolDescribeTestsPanel";
            this.sizingToolDescribeTestsPanel.Size = new Size(860, 240);
            this.sizingToolDescribeTestsPanel.TabIndex = 1;
            // 
            // label_DescribeTests
            // 
            this.label_DescribeTests.Font = new Font("Segoe UI", 9.75F);
            this.label_DescribeTests.Location = new Point(40, 10);
            this.label_DescribeTests.Name = "label_DescribeTests";
            this.label_DescribeTests.Size = new Size(780, 200);
            this.label_DescribeTests.TabIndex = 0;
            this.label_DescribeTests.Text = "Next checks that the performance counters of the chosen domain controllers can be read " +
                "with your account. The scan then samples their CPU, memory, disk, network and authentication load.";
            // 
            // pictureBox_SizingToolCheckingRequirements
            // 
            this.pictureBox_SizingToolCheckingRequirements.Image = Resources._17_07_05__logo_anim_double;
            this.pictureBox_SizingToolCheckingRequirements.Location = new Point(405, 120);
            this.pictureBox_SizingToolCheckingRequirements.Name = "pictureBox_SizingToolCheckingRequirements";
            this.pictureBox_SizingToolCheckingRequirements.Size = new Size(50, 50);
            this.pictureBox_SizingToolCheckingRequirements.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox_SizingToolCheckingRequirements.TabIndex = 2;
            this.pictureBox_SizingToolCheckingRequirements.TabStop = false;
            // 
            // label_CheckingRequirements
            // 
            this.label_CheckingRequirements.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.label_CheckingRequirements.Location = new Point(40, 190);
            this.label_CheckingRequirements.Name = "label_CheckingRequirements";
            this.label_CheckingRequirements.Size = new Size(780, 100);
            this.label_CheckingRequirements.TabIndex = 3;
            this.label_CheckingRequirements.Text = "Checking the minimum requirements...";
            this.label_CheckingRequirements.TextAlign = ContentAlignment.TopCenter;
            // 
            // button_SizingToolClose
            // 
            this.button_SizingToolClose.BackColor = Color.FromArgb(44, 52, 62);
            this.button_SizingToolClose.Cursor = Cursors.Hand;
            this.button_SizingToolClose.FlatAppearance.BorderSize = 0;
            this.button_SizingToolClose.FlatStyle = FlatStyle.Flat;
            this.button_SizingToolClose.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.button_SizingToolClose.ForeColor = Color.White;
            this.button_SizingToolClose.Location = new Point(40, 300);
            this.button_SizingToolClose.Name = "button_SizingToolClose";
            this.button_SizingToolClose.Size = new Size(110, 37);
            this.button_SizingToolClose.TabIndex = 4;
            this.button_SizingToolClose.Text = "Close";
            this.button_SizingToolClose.UseVisualStyleBackColor = false;
            this.button_SizingToolClose.Visible = false;
            this.button_SizingToolClose.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // sizingToolChooseHowLongPanel
            // 
            this.sizingToolChooseHowLongPanel.Controls.Add(this.sizingToolHowLongWhitePanel);
            this.sizingToolChooseHowLongPanel.Controls.Add(this.sizingToolRunningDescriptionPanel);
            this.sizingToolChooseHowLongPanel.Controls.Add(this.panelTimer);
            this.sizingToolChooseHowLongPanel.Controls.Add(this.stopScanningButton);
            this.sizingToolChooseHowLongPanel.Location = new Point(0, 0);
            this.sizingToolChooseHowLongPanel.Name = "sizingToolChooseHowLongPanel";
            this.sizingToolChooseHowLongPanel.Size = new Size(860, 440);
            this.sizingToolChooseHowLongPanel.TabIndex = 2;
            this.sizingToolChooseHowLongPanel.Visible = false;
            // 
            // sizingToolHowLongWhitePanel
            // 
            this.sizingToolHowLongWhitePanel.BackColor = Color.White;
            this.sizingToolHowLongWhitePanel.Controls.Add(this.label_HowLong);
            this.sizingToolHowLongWhitePanel.Controls.Add(this.chooseHowLongDropList);
            this.sizingToolHowLongWhitePanel.Location = new Point(0, 0);
            this.sizingToolHowLongWhitePanel.Name = "sizingToolHowLongWhitePanel";
            this.sizingToolHowLongWhitePanel.Size = new Size(860, 200);
            this.sizingToolHowLongWhitePanel.TabIndex = 0;
            // 
            // label_HowLong
            // 
            this.label_HowLong.AutoSize = true;
            this.label_HowLong.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.label_HowLong.Location = new Point(40, 40);
            this.label_HowLong.Name = "label_HowLong";
            this.label_HowLong.Size = new Size(300, 21);
            this.label_HowLong.TabIndex = 0;
            this.label_HowLong.Text = "How long should the scan run?";
            // 
            // chooseHowLongDropList
            // 
            this.chooseHowLongDropList.DropDownStyle = ComboBoxStyle.DropDownList;
            this.chooseHowLongDropList.Font = new Font("Segoe UI", 12F);
            this.chooseHowLongDropList.Items.AddRange(new object[] {
            "1 day",
            "7 hours",
            "7 days",
            "1 hour",
            "5 minutes"});
            this.chooseHowLongDropList.Location = new Point(40, 70);
            this.chooseHowLongDropList.Name = "chooseHowLongDropList";
            this.chooseHowLongDropList.Size = new Size(200, 29);
            this.chooseHowLongDropList.TabIndex = 1;
            // 
            // sizingToolRunningDescriptionPanel
            // 
            this.sizingToolRunningDescriptionPanel.BackColor = Color.White;
            this.sizingToolRunningDescriptionPanel.Controls.Add(this.label_RunningDescription);
            this.sizingToolRunningDescriptionPanel.Location = new Point(0, 200);
            this.sizingToolRunningDescriptionPanel.Name = "sizingToolRunningDescriptionPanel";
            this.sizingToolRunningDescriptionPanel.Size = new Size(860, 240);
            this.sizingToolRunningDescriptionPanel.TabIndex = 1;
            // 
            // label_RunningDescription
            // 
            this.label_RunningDescription.Font = new Font("Segoe UI", 9.75F);
            this.label_RunningDescription.Location = new Point(40, 10);
            this.label_RunningDescription.Name = "label_RunningDescription";
            this.label_RunningDescription.Size = new Size(780, 200);
            this.label_RunningDescription.TabIndex = 0;
            this.label_RunningDescription.Text = "A longer scan sees more of the domain controllers' busy hours. Keep this window open while the scan runs; " +
                "once five samples are taken, the scan can be stopped early.";
            // 
            // panelTimer
            // 
            this.panelTimer.Controls.Add(this.downCounterLabel);
            this.panelTimer.Controls.Add(this.label_Days);
            this.panelTimer.Controls.Add(this.label_Hours);
            this.panelTimer.Controls.Add(this.label_Minutes);
            this.panelTimer.Controls.Add(this.label_Seconds);
            this.panelTimer.Location = new Point(40, 80);
            this.panelTimer.Name = "panelTimer";
            this.panelTimer.Size = new Size(780, 200);
            this.panelTimer.TabIndex = 2;
            this.panelTimer.Visible = false;
            // 
            // downCounterLabel
            // 
            this.downCounterLabel.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Bold);
            this.downCounterLabel.Location = new Point(0, 0);
            this.downCounterLabel.Name = "downCounterLabel";
            this.downCounterLabel.Size = new Size(780, 150);
            this.downCounterLabel.TabIndex = 0;
            this.downCounterLabel.Text = "00    :    00    :    00    :    00";
            this.downCounterLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label_Days
            // 
            this.label_Days.Font = new Font("Segoe UI", 9.75F);
            this.label_Days.Location = new Point(210, 150);
            this.label_Days.Name = "label_Days";
            this.label_Days.Size = new Size(70, 20);
            this.label_Days.TabIndex = 1;
            this.label_Days.Text = "Days";
            this.label_Days.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label_Hours
            // 
            this.label_Hours.Font = new Font("Segoe UI", 9.75F);
            this.label_Hours.Location = new Point(305, 150);
            this.label_Hours.Name = "label_Hours";
            this.label_Hours.Size = new Size(70, 20);
            this.label_Hours.TabIndex = 2;
            this.label_Hours.Text = "Hours";
            this.label_Hours.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label_Minutes
            // 
            this.label_Minutes.Font = new Font("Segoe UI", 9.75F);
            this.label_Minutes.Location = new Point(400, 150);
            this.label_Minutes.Name = "label_Minutes";
            this.label_Minutes.Size = new Size(70, 20);
            this.label_Minutes.TabIndex = 3;
            this.label_Minutes.Text = "Minutes";
            this.label_Minutes.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label_Seconds
            // 
            this.label_Seconds.Font = new Font("Segoe UI", 9.75F);
            this.label_Seconds.Location = new Point(495, 150);
            this.label_Seconds.Name = "label_Seconds";
            this.label_Seconds.Size = new Size(70, 20);
            this.label_Seconds.TabIndex = 4;
            this.label_Seconds.Text = "Seconds";
            this.label_Seconds.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // stopScanningButton
            // 
            this.stopScanningButton.BackColor = Color.FromArgb(44, 52, 62);
            this.stopScanningButton.Cursor = Cursors.Hand;
            this.stopScanningButton.FlatAppearance.BorderSize = 0;
            this.stopScanningButton.FlatStyle = FlatStyle.Flat;
            this.stopScanningButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.stopScanningButton.ForeColor = Color.White;
            this.stopScanningButton.Location = new Point(375, 320);
            this.stopScanningButton.Name = "stopScanningButton";
            this.stopScanningButton.Size = new Size(110, 37);
            this.stopScanningButton.TabIndex = 3;
            this.stopScanningButton.Text = "Stop";
            this.stopScanningButton.UseVisualStyleBackColor = false;
            this.stopScanningButton.Visible = false;
            this.stopScanningButton.Click += new System.EventHandler(this.stopScanningButton_Click);
            // 
            // sizingToolCountDownTimer
            // 
            this.sizingToolCountDownTimer.Interval = 1000;
            this.sizingToolCountDownTimer.Tick += new System.EventHandler(this.sizingToolCountDownTimer_Tick);
            // 
            // sizingToolResultsPanel
            // 
            this.sizingToolResultsPanel.Controls.Add(this.sizingToolResultsAreInPanel);
            this.sizingToolResultsPanel.Controls.Add(this.sizingToolWebBrowser);
            this.sizingToolResultsPanel.Controls.Add(this.label_ThankYou);
            this.sizingToolResultsPanel.Controls.Add(this.lastWindowSaveResultsButton);
            this.sizingToolResultsPanel.Controls.Add(this.lastWindowCloseButton);
            this.sizingToolResultsPanel.Location = new Point(0, 0);
            this.sizingToolResultsPanel.Name = "sizingToolResultsPanel";
            this.sizingToolResultsPanel.Size = new Size(860, 440);
            this.sizingToolResultsPanel.TabIndex = 3;
            this.sizingToolResultsPanel.Visible = false;
            // 
            // sizingToolResultsAreInPanel
            // 
            this.sizingToolResultsAreInPanel.BackColor = Color.White;
            this.sizingToolResultsAreInPanel.Controls.Add(this.label_ResultsAreIn);
            this.sizingToolResultsAreInPanel.Controls.Add(this.downloadResultsPictureBox);
            this.sizingToolResultsAreInPanel.Controls.Add(this.downloadResultsButton);
            this.sizingToolResultsAreInPanel.Location = new Point(0, 0);
            this.sizingToolResultsAreInPanel.Name = "sizingToolResultsAreInPanel";
            this.sizingToolResultsAreInPanel.Size = new Size(860, 60);
            this.sizingToolResultsAreInPanel.TabIndex = 0;
            // 
            // label_ResultsAreIn
            // 
            this.label_ResultsAreIn.AutoSize = true;
            this.label_ResultsAreIn.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.label_ResultsAreIn.Location = new Point(40, 18);
            this.label_ResultsAreIn.Name = "label_ResultsAreIn";
            this.label_ResultsAreIn.Size = new Size(200, 21);
            this.label_ResultsAreIn.TabIndex = 0;
            this.label_ResultsAreIn.Text = "The results are in";
            // 
            // downloadResultsPictureBox
            // 
            this.downloadResultsPictureBox.Cursor = Cursors.Hand;
            this.downloadResultsPictureBox.Image = Resources.CsvButton1;
            this.downloadResultsPictureBox.Location = new Point(620, 12);
            this.downloadResultsPictureBox.Name = "downloadResultsPictureBox";
            this.downloadResultsPictureBox.Size = new Size(37, 37);
            this.downloadResultsPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.downloadResultsPictureBox.TabIndex = 1;
            this.downloadResultsPictureBox.TabStop = false;
            this.downloadResultsPictureBox.Click += new System.EventHandler(this.downloadResultsPictureBox_Click);
            // 
            // downloadResultsButton
            // 
            this.downloadResultsButton.BackColor = Color.FromArgb(44, 52, 62);
            this.downloadResultsButton.Cursor = Cursors.Hand;
            this.downloadResultsButton.FlatAppearance.BorderSize = 0;
            this.downloadResultsButton.FlatStyle = FlatStyle.Flat;
            this.downloadResultsButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.downloadResultsButton.ForeColor = Color.White;
            this.downloadResultsButton.Location = new Point(670, 12);
            this.downloadResultsButton.Name = "downloadResultsButton";
            this.downloadResultsButton.Size = new Size(150, 37);
            this.downloadResultsButton.TabIndex = 2;
            this.downloadResultsButton.Text = "Download Results";
            this.downloadResultsButton.UseVisualStyleBackColor = false;
            this.downloadResultsButton.Click += new System.EventHandler(this.downloadResultsButton_Click);
            // 
            // sizingToolWebBrowser
            // 
            this.sizingToolWebBrowser.Location = new Point(0, 60);
            this.sizingToolWebBrowser.Name = "sizingToolWebBrowser";
            this.sizingToolWebBrowser.Size = new Size(860, 380);
            this.sizingToolWebBrowser.TabIndex = 1;
            // 
            // label_ThankYou
            // 
            this.label_ThankYou.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.label_ThankYou.Location = new Point(40, 80);
            this.label_ThankYou.Name = "label_ThankYou";
            this.label_ThankYou.Size = new Size(780, 120);
            this.label_ThankYou.TabIndex = 2;
            this.label_ThankYou.Text = "Thank you for using the Deployment Planner. Save the results to keep them.";
            this.label_ThankYou.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lastWindowSaveResultsButton
            // 
            this.lastWindowSaveResultsButton.BackColor = Color.FromArgb(44, 52, 62);
            this.lastWindowSaveResultsButton.Cursor = Cursors.Hand;
            this.lastWindowSaveResultsButton.FlatAppearance.BorderSize = 0;
            this.lastWindowSaveResultsButton.FlatStyle = FlatStyle.Flat;
            this.lastWindowSaveResultsButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.lastWindowSaveResultsButton.ForeColor = Color.White;
            this.lastWindowSaveResultsButton.Location = new Point(310, 230);
            this.lastWindowSaveResultsButton.Name = "lastWindowSaveResultsButton";
            this.lastWindowSaveResultsButton.Size = new Size(110, 37);
            this.lastWindowSaveResultsButton.TabIndex = 3;
            this.lastWindowSaveResultsButton.Text = "Save Results";
            this.lastWindowSaveResultsButton.UseVisualStyleBackColor = false;
            this.lastWindowSaveResultsButton.Click += new System.EventHandler(this.lastWindowSaveResultsClick);
            // 
            // lastWindowCloseButton
            // 
            this.lastWindowCloseButton.BackColor = Color.White;
            this.lastWindowCloseButton.Cursor = Cursors.Hand;
            this.lastWindowCloseButton.FlatStyle = FlatStyle.Flat;
            this.lastWindowCloseButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.lastWindowCloseButton.ForeColor = Color.FromArgb(44, 52, 62);
            this.lastWindowCloseButton.Location = new Point(440, 230);
            this.lastWindowCloseButton.Name = "lastWindowCloseButton";
            this.lastWindowCloseButton.Size = new Size(110, 37);
            this.lastWindowCloseButton.TabIndex = 4;
            this.lastWindowCloseButton.Text = "Close";
            this.lastWindowCloseButton.UseVisualStyleBackColor = false;
            this.lastWindowCloseButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // panelTwo
            // 
            this.panelTwo.Controls.Add(this.starterDomainInput);
            this.panelTwo.Controls.Add(this.LocalAdminsToggleButton);
            this.panelTwo.Controls.Add(this.OUsOptionsLabel);
            this.panelTwo.Controls.Add(this.external_Link_PictureBox);
            this.panelTwo.Controls.Add(this.OUsOptionsPictureBox);
            this.panelTwo.Controls.Add(this.ComputersNumberLabel);
            this.panelTwo.Location = new Point(0, 0);
            this.panelTwo.Name = "panelTwo";
            this.panelTwo.Size = new Size(860, 440);
            this.panelTwo.TabIndex = 4;
            this.panelTwo.Visible = false;
            // 
            // starterDomainInput
            // 
            this.starterDomainInput.Font = new Font("Segoe UI", 12F);
            this.starterDomainInput.Location = new Point(40, 40);
            this.starterDomainInput.Name = "starterDomainInput";
            this.starterDomainInput.Size = new Size(400, 29);
            this.starterDomainInput.TabIndex = 0;
            // 
            // LocalAdminsToggleButton
            // 
            this.LocalAdminsToggleButton.Location = new Point(40, 90);
            this.LocalAdminsToggleButton.Name = "LocalAdminsToggleButton";
            this.LocalAdminsToggleButton.Size = new Size(60, 35);
            this.LocalAdminsToggleButton.TabIndex = 1;
            this.LocalAdminsToggleButton.CheckedChanged += new System.EventHandler(this.LocalAdminsToggleButton_CheckedChanged);
            // 
            // OUsOptionsLabel
            // 
            this.OUsOptionsLabel.AutoSize = true;
            this.OUsOptionsLabel.Enabled = false;
            this.OUsOptionsLabel.Font = new Font("Segoe UI", 9.75F);
            this.OUsOptionsLabel.Location = new Point(110, 99);
            this.OUsOptionsLabel.Name = "OUsOptionsLabel";
            this.OUsOptionsLabel.Size = new Size(180, 17);
            this.OUsOptionsLabel.TabIndex = 2;
            this.OUsOptionsLabel.TabStop = true;
            this.OUsOptionsLabel.Text = "Choose organizational units";
            this.OUsOptionsLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OUsOptionsLabel_LinkClicked);
            // 
            // external_Link_PictureBox
            // 
            this.external_Link_PictureBox.Enabled = false;
            this.external_Link_PictureBox.Image = Resources.external_link_icon;
            this.external_Link_PictureBox.Location = new Point(300, 96);
            this.external_Link_PictureBox.Name = "external_Link_PictureBox";
            this.external_Link_PictureBox.Size = new Size(20, 20);
            this.external_Link_PictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.external_Link_PictureBox.TabIndex = 3;
            this.external_Link_PictureBox.TabStop = false;
            // 
            // OUsOptionsPictureBox
            // 
            this.OUsOptionsPictureBox.Cursor = Cursors.Hand;
            this.OUsOptionsPictureBox.Image = Resources.Info;
            this.OUsOptionsPictureBox.Location = new Point(330, 96);
            this.OUsOptionsPictureBox.Name = "OUsOptionsPictureBox";
            this.OUsOptionsPictureBox.Size = new Size(20, 20);
            this.OUsOptionsPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.OUsOptionsPictureBox.TabIndex = 4;
            this.OUsOptionsPictureBox.TabStop = false;
            this.OUsOptionsPictureBox.Click += new System.EventHandler(this.OUsOptionsPictureBox_Click);
            // 
            // ComputersNumberLabel
            // 
            this.ComputersNumberLabel.AutoSize = true;
            this.ComputersNumberLabel.Font = new Font("Segoe UI", 9.75F);
            this.ComputersNumberLabel.Location = new Point(40, 140);
            this.ComputersNumberLabel.Name = "ComputersNumberLabel";
            this.ComputersNumberLabel.Size = new Size(200, 17);
            this.ComputersNumberLabel.TabIndex = 5;
            this.ComputersNumberLabel.Visible = false;
            // 
            // nextButton
            // 
            this.nextButton.BackColor = Color.FromArgb(44, 52, 62);
            this.nextButton.Cursor = Cursors.Hand;
            this.nextButton.FlatAppearance.BorderSize = 0;
            this.nextButton.FlatStyle = FlatStyle.Flat;
            this.nextButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.nextButton.ForeColor = Color.White;
            this.nextButton.Location = new Point(710, 540);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new Size(120, 37);
            this.nextButton.TabIndex = 4;
            this.nextButton.Text = "Next";
            this.nextButton.UseVisualStyleBackColor = false;
            this.nextButton.Visible = false;
            // 
            // textedBackButton
            // 
            this.textedBackButton.BackColor = Color.White;
            this.textedBackButton.Cursor = Cursors.Hand;
            this.textedBackButton.FlatStyle = FlatStyle.Flat;
            this.textedBackButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.textedBackButton.ForeColor = Color.FromArgb(44, 52, 62);
            this.textedBackButton.Location = new Point(580, 540);
            this.textedBackButton.Name = "textedBackButton";
            this.textedBackButton.Size = new Size(120, 37);
            this.textedBackButton.TabIndex = 5;
            this.textedBackButton.Text = "Back";
            this.textedBackButton.UseVisualStyleBackColor = false;
            this.textedBackButton.Visible = false;
            // 
            // noTextBackButton
            // 
            this.noTextBackButton.BackColor = Color.White;
            this.noTextBackButton.Cursor = Cursors.Hand;
            this.noTextBackButton.FlatStyle = FlatStyle.Flat;
            this.noTextBackButton.Image = Resources.gg_BackButton;
            this.noTextBackButton.Location = new Point(655, 540);
            this.noTextBackButton.Name = "noTextBackButton";
            this.noTextBackButton.Size = new Size(45, 37);
            this.noTextBackButton.TabIndex = 6;
            this.noTextBackButton.UseVisualStyleBackColor = false;
            this.noTextBackButton.Visible = false;
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(860, 600);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.progressPanel);
            this.Controls.Add(this.initialLoading);
            this.Controls.Add(this.displayPanel);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.textedBackButton);
            this.Controls.Add(this.noTextBackButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "MainWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Deployment Planner";
            this.Shown += new System.EventHandler(this.moveNext);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.progressPanel.ResumeLayout(false);
            this.displayPanel.ResumeLayout(false);
            this.sizingToolStarterPanel.ResumeLayout(false);
            this.sizingToolDescriptionPanel.ResumeLayout(false);
            this.sizingToolDescriptionPanel.PerformLayout();
            this.sizingToolChooseDCPanel.ResumeLayout(false);
            this.sizingToolChooseDomainWhitePanel.ResumeLayout(false);
            this.sizingToolChooseDomainWhitePanel.PerformLayout();
            this.sizingToolDescribeTestsPanel.ResumeLayout(false);
            this.sizingToolChooseHowLongPanel.ResumeLayout(false);
            this.sizingToolHowLongWhitePanel.ResumeLayout(false);
            this.sizingToolHowLongWhitePanel.PerformLayout();
            this.sizingToolRunningDescriptionPanel.ResumeLayout(false);
            this.panelTimer.ResumeLayout(false);
            this.sizingToolResultsPanel.ResumeLayout(false);
            this.sizingToolResultsAreInPanel.ResumeLayout(false);
            this.sizingToolResultsAreInPanel.PerformLayout();
            this.panelTwo.ResumeLayout(false);
            this.panelTwo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showADTreePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_SizingToolCheckingRequirements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.downloadResultsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.external_Link_PictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OUsOptionsPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
