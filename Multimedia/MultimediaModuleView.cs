/*
 * Provides a window for one POI's content on a 240×320 layout. Across the top, three icon buttons
 * toggle drop-down lists of text, audio and image titles. Below them, a web browser renders HTML,
 * and an overlaid title, picture and description show images. Picking a row calls the parent
 * module's update methods, which refill every list. A flag keeps the selection handlers quiet
 * during that refill. Audio plays in a separate player process, started through native
 * CreateProcess calls.
 */
namespace de.lorvetor.belvatra.modules.multimedia
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;
    using de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio;
    using System.Runtime.InteropServices;
    using de.lorvetor.belvatra.interfaces;

public class MultimediaModuleView :System.Windows.Forms.Form
{
        /// <summary>
        /// The module that receives the selected row indexes.
        /// </summary>
        MultimediaModule m_parent;
        IConfiguration m_config;
        /// <summary>
        /// True only while a populate method refills a list. It keeps any selection-change events
        /// raised by clearing and adding items from being taken as a user choice.
        /// </summary>
        bool maintenanceCycle = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.PictureBox textButton;
        private System.Windows.Forms.PictureBox audioButton;
        private System.Windows.Forms.PictureBox CloseButton;
        private System.Windows.Forms.ListBox textListBox;
        private System.Windows.Forms.ListBox audioListBox;
        private System.Windows.Forms.Label topLabel;
        private Process processForExternalAudio =null;
        private PictureBox pictureBox1;
        private Label ImageTitle;
        private PictureBox ImagePictureBox;
        private Label ImageDescription;
        private PictureBox imageButton;
        private ListBox imageListBox;

        [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
        static extern int WCE_PlaySound(string szSound, IntPtr hMod, int flags);
        [DllImport("CoreDll.Dll", EntryPoint = "CreateProcess", SetLastError = true)]

        static extern int CreateProcess(string imageName, string cmdLine,
        IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
        int boolInheritHandles, int dwCreationFlags, IntPtr lpEnvironment,
        IntPtr lpszCurrentDir, byte[] si, ProcessInfo pi);
        // Use this code to check for an error when
        // you call the CreateProcess function.
        [DllImport("CoreDll.Dll")]
        static extern int GetLastError();

        [DllImport("CoreDll.Dll")]
        static extern int WaitForSingleObject(IntPtr Handle, int Wait);

        [DllImport("CoreDll.Dll")]
        static extern int CloseHandle(IntPtr Handle);

        // Declare the Win32 API function
        [DllImport("coredll")]
        public static extern IntPtr FindWindow(
            string lpClassName, string lpWindowName);
        [DllImport("coredll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("coredll")]
        public static extern bool SetBackgroundWindow(IntPtr hWnd);
        [DllImport("coredll")]
        public static extern bool DestroyWindow(IntPtr hWnd);


        // Use this structure when you call the CreateProcess
        // function to get information about the new process.
        [StructLayout(LayoutKind.Sequential)]
        public class ProcessInfo {
           /// <summary>
           /// The sequential layout keeps these fields in the native structure's order, so the call
           /// writes the process handle, thread handle, process id and thread id here.
           /// </summary>
           public IntPtr hProcess;
           public IntPtr hThread;
           public int ProcessID;
           public int ThreadId;
        } 

        /// <summary>
        /// Passes a zeroed 128-byte startup buffer, no handle inheritance and no creation flags. On
        /// success, both returned handles are closed at once, so the new process keeps running but
        /// cannot be waited on from here. Returns true when the native result is nonzero.
        /// </summary>
        public static bool CreateProcess(string ExeName, string CmdLine,
            ProcessInfo pi) {
              if (pi == null) {
                  pi = new ProcessInfo();
             }
             byte[] array = new byte[128];
             int result = CreateProcess(ExeName, CmdLine, IntPtr.Zero,IntPtr.Zero,
                0,0,IntPtr.Zero,IntPtr.Zero,array,pi);
             if (result != 0) {
                 CloseHandle(pi.hThread);
                 CloseHandle(pi.hProcess);
             }
            return result != 0;
        }

        /// <summary>
        /// Plays by starting an external player with the audio file path. The form's own controls
        /// are left unchanged.
        /// </summary>
        internal void showAudio(audio a, string html)
        {
            LaunchPocketWMP(a.fileName);
        }

        /// <summary>
        /// Picks the player by major OS version. For example, 5 or 4 selects wmplayer.exe and 3
        /// selects player.exe. The file path is passed as the command line, and the launch result
        /// is not checked.
        /// </summary>
        void LaunchPocketWMP(string param)
        {
            //The following code determines the best app to use to launch the file
            string app;
            OperatingSystem os = Environment.OSVersion;
            if (os.Version.Major > 3)
            {
                app = @"wmplayer.exe"; //This is for Windows Mobile 5.0
            }
            else
            {
                app = @"player.exe"; //This is for Windows Mobile 2003
            }

            ProcessInfo processInfo = new ProcessInfo();
            CreateProcess(app, param, processInfo);
        }


#region Windows Form Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out a 240×320 form. All three list boxes start hidden at x 0, 30 and 60, just under
        /// their buttons. Controls added earlier sit in front, so the lists overlay the image
        /// controls, and the full-size label is at the back.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultimediaModuleView));
            this.label1 = new System.Windows.Forms.Label();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.textButton = new System.Windows.Forms.PictureBox();
            this.audioButton = new System.Windows.Forms.PictureBox();
            this.CloseButton = new System.Windows.Forms.PictureBox();
            this.textListBox = new System.Windows.Forms.ListBox();
            this.audioListBox = new System.Windows.Forms.ListBox();
            this.topLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ImageTitle = new System.Windows.Forms.Label();
            this.ImagePictureBox = new System.Windows.Forms.PictureBox();
            this.ImageDescription = new System.Windows.Forms.Label();
            this.imageButton = new System.Windows.Forms.PictureBox();
            this.imageListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 320);
            this.label1.Text = "Multimedia Module";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Location = new System.Drawing.Point(0, 30);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(240, 290);
            // 
            // textButton
            // 
            this.textButton.Image = ((System.Drawing.Image)(resources.GetObject("textButton.Image")));
            this.textButton.Location = new System.Drawing.Point(0, 0);
            this.textButton.Name = "textButton";
            this.textButton.Size = new System.Drawing.Size(30, 30);
            this.textButton.Click += new System.EventHandler(this.textButton_Click);
            // 
            // audioButton
            // 
            this.audioButton.Image = ((System.Drawing.Image)(resources.GetObject("audioButton.Image")));
            this.audioButton.Location = new System.Drawing.Point(30, 0);
            this.audioButton.Name = "audioButton";
            this.audioButton.Size = new System.Drawing.Size(30, 30);
            this.audioButton.Click += new System.EventHandler(this.audioButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Image = ((System.Drawing.Image)(resources.GetObject("CloseButton.Image")));
            this.CloseButton.Location = new System.Drawing.Point(210, 0);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(30, 30);
            this.CloseButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // textListBox
            // 
            this.textListBox.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.textListBox.Location = new System.Drawing.Point(0, 30);
            this.textListBox.Name = "textListBox";
            this.textListBox.Size = new System.Drawing.Size(125, 82);
            this.textListBox.TabIndex = 11;
            this.textListBox.Visible = false;
            this.textListBox.SelectedIndexChanged += new System.EventHandler(this.textListBox_SelectedIndexChanged);
            // 
            // audioListBox
            // 
            this.audioListBox.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.audioListBox.Location = new System.Drawing.Point(30, 30);
            this.audioListBox.Name = "audioListBox";
            this.audioListBox.Size = new System.Drawing.Size(125, 82);
            this.audioListBox.TabIndex = 12;
            this.audioListBox.Visible = false;
            this.audioListBox.SelectedIndexChanged += new System.EventHandler(this.audioListBox_SelectedIndexChanged);
            // 
            // topLabel
            // 
            this.topLabel.BackColor = System.Drawing.Color.Gainsboro;
            this.topLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.topLabel.Location = new System.Drawing.Point(89, 0);
            this.topLabel.Name = "topLabel";
            this.topLabel.Size = new System.Drawing.Size(121, 30);
            this.topLabel.Text = "POI";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(60, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 30);
            // 
            // ImageTitle
            // 
            this.ImageTitle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ImageTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.ImageTitle.Location = new System.Drawing.Point(0, 30);
            this.ImageTitle.Name = "ImageTitle";
            this.ImageTitle.Size = new System.Drawing.Size(240, 31);
            this.ImageTitle.Text = "label2";
            this.ImageTitle.ParentChanged += new System.EventHandler(this.ImageTitle_ParentChanged);
            // 
            // ImagePictureBox
            // 
            this.ImagePictureBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ImagePictureBox.Location = new System.Drawing.Point(0, 60);
            this.ImagePictureBox.Name = "ImagePictureBox";
            this.ImagePictureBox.Size = new System.Drawing.Size(240, 184);
            this.ImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ImagePictureBox.Click += new System.EventHandler(this.ImagePictureBox_Click);
            // 
            // ImageDescription
            // 
            this.ImageDescription.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ImageDescription.Location = new System.Drawing.Point(0, 247);
            this.ImageDescription.Name = "ImageDescription";
            this.ImageDescription.Size = new System.Drawing.Size(240, 73);
            this.ImageDescription.Text = "label2";
            // 
            // imageButton
            // 
            this.imageButton.Image = ((System.Drawing.Image)(resources.GetObject("imageButton.Image")));
            this.imageButton.Location = new System.Drawing.Point(60, 0);
            this.imageButton.Name = "imageButton";
            this.imageButton.Size = new System.Drawing.Size(30, 30);
            this.imageButton.Click += new System.EventHandler(this.imageButton_Click);
            // 
            // imageListBox
            // 
            this.imageListBox.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.imageListBox.Location = new System.Drawing.Point(60, 30);
            this.imageListBox.Name = "imageListBox";
            this.imageListBox.Size = new System.Drawing.Size(125, 82);
            this.imageListBox.TabIndex = 25;
            this.imageListBox.Visible = false;
            this.imageListBox.SelectedIndexChanged += new System.EventHandler(this.imageListBox_SelectedIndexChanged);
            // 
            // MultimediaModuleView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.imageListBox);
            this.Controls.Add(this.imageButton);
            this.Controls.Add(this.textListBox);
            this.Controls.Add(this.audioListBox);
            this.Controls.Add(this.ImageDescription);
            this.Controls.Add(this.ImagePictureBox);
            this.Controls.Add(this.ImageTitle);
            this.Controls.Add(this.topLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.audioButton);
            this.Controls.Add(this.textButton);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "MultimediaModuleView";
            this.Text = "MultimediaModuleCommonView";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
#endregion

/// <summary>
/// Stretches the icons to their 30×30 boxes and hides the image controls, so the browser area shows
/// first.
/// </summary>
public MultimediaModuleView(MultimediaModule parent, IConfiguration config)
{
    m_parent = parent;
    m_config = config;
    InitializeComponent();  //Visual Studios Designer
    textButton.SizeMode = PictureBoxSizeMode.StretchImage;
    audioButton.SizeMode = PictureBoxSizeMode.StretchImage;
    imageButton.SizeMode = PictureBoxSizeMode.StretchImage;
    CloseButton.SizeMode = PictureBoxSizeMode.StretchImage;
    makeImageInvisible();
}

public void SetLanguage(string language)
{
    // Example: "de" gives "translation_de".
    string section = "translation_" + language;

    m_config.ClearDocument();
}
#region view methods

/// <summary>
/// The module calls this once in Start with the configured start page.
/// </summary>
public void ShowPage(Uri page)
{
    webBrowser1.Navigate(page); 
}

        public void setPoiName(string name)
        {
            topLabel.Text = name;

        }


        /// <summary>
        /// Hides the image controls first so the browser is visible behind them.
        /// </summary>
        public void ShowHTML(string html)
        {
            makeImageInvisible();
            webBrowser1.DocumentText = html;
        }

        
        public void makeImageVisible()
        {
            ImageTitle.Visible = true;
            ImageDescription.Visible = true;
            ImagePictureBox.Visible = true;
        }

        public void makeImageInvisible()
        {
            ImageTitle.Visible = false;
            ImageDescription.Visible = false;
            ImagePictureBox.Visible = false;
        }

        /// <summary>
        /// Empties the browser, then shows the image controls. The previous bitmap is disposed
        /// before it is replaced so its resources are released. A missing or unreadable file makes
        /// the Bitmap constructor throw out of this call.
        /// </summary>
        public void showImage(string title, string desc, String fileName)
        {
            ShowHTML("");
            makeImageVisible();
            ImageTitle.Text = title;
            ImageDescription.Text = desc;
            if (ImagePictureBox.Image != null)
                ImagePictureBox.Image.Dispose();
            ImagePictureBox.Image = new Bitmap(fileName);

        }

public void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    webBrowser1.Stop();
}


/// <summary>
/// Clearing first means a null array leaves an empty list. The audio and image variants below
/// follow the same pattern.
/// </summary>
public void populateTextListView(string[] strgs)
{
    maintenanceCycle = true;
    textListBox.Items.Clear();
    if (strgs != null)
    {
        foreach (string str in strgs)
        {
            textListBox.Items.Add(str);
      }
    }
    maintenanceCycle = false;
}
 public void populateAudioListView(string[] strgs)
 {
     maintenanceCycle = true;
     audioListBox.Items.Clear();
     if (strgs != null)
     {
         foreach (string str in strgs)
         {
             audioListBox.Items.Add(str);
         }
     }
     maintenanceCycle = false;
 }

 public void populateImageListView(string[] strgs)
 {
     maintenanceCycle = true;
     imageListBox.Items.Clear();
     if (strgs != null)
     {
         foreach (string str in strgs)
         {
             imageListBox.Items.Add(str);
         }
     }
     maintenanceCycle = false;
 }

/// <summary>
/// Tries to close the external player's window, ignoring any failure, then hides the form.
/// </summary>
private void menuItem1_Click(object sender, System.EventArgs e)
{
    if (processForExternalAudio != null)
    {
        try
        {
            processForExternalAudio.CloseMainWindow();
            processForExternalAudio = null;
        }
        catch (Exception)
        {}
    }

    this.Hide();
}
#endregion

private void MultimediaModuleView_Load(object sender, System.EventArgs e)
{
closeAllDropDownButtons();
}

/// <summary>
/// Hides rather than disposes the form, so the module's ShowView can show it again for the next
/// POI.
/// </summary>
private void closeButton_Click(object sender, System.EventArgs e)
{
    this.Hide();
    closeAllDropDownButtons();
    clearContentArea();
}

private void clearContentArea()
{
}


/// <summary>
/// Because every toggle calls this first, at most one drop-down list is open at a time.
/// </summary>
private void closeAllDropDownButtons()
{
    textListBox.Visible = false;
    audioListBox.Visible = false;
    imageListBox.Visible = false;
}


/// <summary>
/// A second click on the same button closes its list. Otherwise, the other lists close and this one
/// is resized to its current item count before it opens.
/// </summary>
private void textButton_Click(object sender, System.EventArgs e)
{
    
    if (textListBox.Visible == true)
    {
        closeAllDropDownButtons();
        
        return;
    }
    closeAllDropDownButtons();
    textListBox.Size = calculateListBoxHeight(textListBox);
    textListBox.Visible = true;
    
}

/// <summary>
/// Forwards the selected index to the module, which redraws and refills the lists, then closes this
/// list.
/// </summary>
private void textListBox_SelectedIndexChanged(object sender, System.EventArgs e)
{
    if (!maintenanceCycle)
    {
        m_parent.updateTextContent(textListBox.SelectedIndex);
        textListBox.Visible = false;
    }
}

private void audioButton_Click(object sender, System.EventArgs e)
{
    if (audioListBox.Visible == true)
    {
        closeAllDropDownButtons();
        return;
    }
    closeAllDropDownButtons();
    audioListBox.Size = calculateListBoxHeight(audioListBox);
    audioListBox.Visible = true;


}

private void audioListBox_SelectedIndexChanged(object sender, System.EventArgs e)
{
    if (!maintenanceCycle)
    {
        m_parent.updateAudioContent(audioListBox.SelectedIndex);
        audioListBox.Visible = false;
    }
}

private void imageButton_Click(object sender, EventArgs e)
{
    if (imageListBox.Visible==true)
    {
                closeAllDropDownButtons();
                return;
    }
    closeAllDropDownButtons();
    imageListBox.Size = calculateListBoxHeight(imageListBox);
    imageListBox.Visible = true;
   
}

        /// <summary>
        /// Uses a row height of 16, or 32 on screens taller than 320 pixels. The height is 4 +
        /// (rows × height + 1) and the width stays the same. Example: 3 rows on a 320-pixel screen
        /// gives 4 + 49 = 53, and on a taller screen gives 4 + 97 = 101.
        /// </summary>
        private Size calculateListBoxHeight(ListBox list)
        {
            int fontScaling = 16;
            if (Screen.PrimaryScreen.Bounds.Height > 320)
                fontScaling = 32;
            Size size = new Size(list.Size.Width
                , 4 + (fontScaling * (list.Items == null ? 1 : list.Items.Count) + 1));

            return size;
        }

/// <summary>
/// Same path as the text list, routed to the module's image lookup.
/// </summary>
private void imageListBox_SelectedIndexChanged(object sender, System.EventArgs e)
{
    if (!maintenanceCycle)
    {
        m_parent.updateImageContent(imageListBox.SelectedIndex);
        imageListBox.Visible = false;
    }
}

private void ImageTitle_ParentChanged(object sender, EventArgs e)
{

}

private void ImagePictureBox_Click(object sender, EventArgs e)
{

}
    }
}
