/*
 * Edits the groups of search addresses kept in config/mirrors.xml beside the running assembly. The
 * constructor reads every group element into groups, one list of child texts per group. The
 * buttons change only that in-memory list and then rebuild both list boxes through FillGroups.
 * Only OK writes the whole list back as a new document that replaces the file. If loading fails,
 * the error is shown and OK is disabled, so an unread file cannot be overwritten with an empty
 * list; Cancel closes without saving.
 */
namespace NorlaLia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Edits config/mirrors.xml: each group holds one search engine's search addresses. OK saves
    /// the file; the caller then reloads it with LoadMirrors.
    /// </summary>
    public class FormMirrors : System.Windows.Forms.Form
    {
        private readonly string mirrorsPath;
        /// <summary>
        /// Entry i matches item i of listBoxGroups, since FillGroups rebuilds the box after every
        /// change; the handlers rely on this when they index groups by SelectedIndex.
        /// </summary>
        private readonly List<List<string>> groups = new List<List<string>>();

        public FormMirrors()
        {
            InitializeComponent();
            mirrorsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/config/mirrors.xml";
            XmlDocument xd = new XmlDocument();
            try
            {
                xd.Load(mirrorsPath);
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Не удалось загрузить зеркала: " + ex.Message;
                buttonOk.Enabled = false;
                return;
            }
            // GetElementsByTagName finds group elements at any depth. Each child node of a group,
            // whatever its name, adds its InnerText as one address.
            foreach (XmlNode group in xd.GetElementsByTagName("group"))
            {
                List<string> mirrors = new List<string>();
                foreach (XmlNode mirror in group.ChildNodes)
                {
                    mirrors.Add(mirror.InnerText);
                }
                groups.Add(mirrors);
            }
            FillGroups();
        }

        private void FillGroups()
        {
            listBoxGroups.Items.Clear();
            for (int i = 0; i < groups.Count; i++)
            {
                // Shows the 1-based number and the first address: a second group holding [a, b] is
                // listed as "Группа 2: a", and an empty one as just "Группа 2".
                listBoxGroups.Items.Add("Группа " + (i + 1) + (groups[i].Count > 0 ? ": " + groups[i][0] : ""));
            }
            // Callers that keep a group selected set SelectedIndex afterwards, which refills
            // listBoxMirrors through SelectedIndexChanged.
            listBoxMirrors.Items.Clear();
        }

        private void listBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            listBoxMirrors.Items.Clear();
            if (listBoxGroups.SelectedIndex >= 0)
                listBoxMirrors.Items.AddRange(groups[listBoxGroups.SelectedIndex].ToArray());
        }

        private void buttonAddGroup_Click(object sender, EventArgs e)
        {
            groups.Add(new List<string>());
            FillGroups();
            // Selecting the new, empty group lets addresses be added to it straight away.
            listBoxGroups.SelectedIndex = groups.Count - 1;
        }

        private void buttonRemoveGroup_Click(object sender, EventArgs e)
        {
            if (listBoxGroups.SelectedIndex < 0) return;
            groups.RemoveAt(listBoxGroups.SelectedIndex);
            // Later groups shift down one place and are renumbered in the rebuilt list; afterwards
            // no group is selected.
            FillGroups();
        }

        private void buttonAddMirror_Click(object sender, EventArgs e)
        {
            int group = listBoxGroups.SelectedIndex;
            // Does nothing without a selected group or with blank input; the text is trimmed and
            // not checked against addresses already in the group.
            if (group < 0 || textBoxMirror.Text.Trim() == "") return;
            groups[group].Add(textBoxMirror.Text.Trim());
            textBoxMirror.Text = "";
            FillGroups();
            listBoxGroups.SelectedIndex = group;
        }

        private void buttonRemoveMirror_Click(object sender, EventArgs e)
        {
            int group = listBoxGroups.SelectedIndex;
            if (group < 0 || listBoxMirrors.SelectedIndex < 0) return;
            // listBoxMirrors lists the selected group in order, so its index is also the index
            // into groups[group].
            groups[group].RemoveAt(listBoxMirrors.SelectedIndex);
            FillGroups();
            listBoxGroups.SelectedIndex = group;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            XmlDocument xd = new XmlDocument();
            // Builds a fresh document with root mirrors and one group element per entry, empty
            // groups included, so the file matches the in-memory list exactly.
            xd.AppendChild(xd.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = xd.CreateElement("mirrors");
            xd.AppendChild(root);
            foreach (List<string> mirrors in groups)
            {
                XmlElement group = xd.CreateElement("group");
                foreach (string mirror in mirrors)
                {
                    group.AppendChild(xd.CreateElement("mirror")).InnerText = mirror;
                }
                root.AppendChild(group);
            }
            xd.Save(mirrorsPath);
            // Setting DialogResult closes the modal dialog with OK, which happens only after Save
            // has returned without throwing.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.listBoxGroups = new System.Windows.Forms.ListBox();
            this.listBoxMirrors = new System.Windows.Forms.ListBox();
            this.textBoxMirror = new System.Windows.Forms.TextBox();
            this.buttonAddGroup = new System.Windows.Forms.Button();
            this.buttonRemoveGroup = new System.Windows.Forms.Button();
            this.buttonAddMirror = new System.Windows.Forms.Button();
            this.buttonRemoveMirror = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxGroups
            // 
            this.listBoxGroups.Location = new System.Drawing.Point(8, 8);
            this.listBoxGroups.Name = "listBoxGroups";
            this.listBoxGroups.Size = new System.Drawing.Size(200, 160);
            this.listBoxGroups.TabIndex = 0;
            this.listBoxGroups.SelectedIndexChanged += new System.EventHandler(this.listBoxGroups_SelectedIndexChanged);
            // 
            // listBoxMirrors
            // 
            this.listBoxMirrors.Location = new System.Drawing.Point(216, 8);
            this.listBoxMirrors.Name = "listBoxMirrors";
            this.listBoxMirrors.Size = new System.Drawing.Size(340, 160);
            this.listBoxMirrors.TabIndex = 1;
            // 
            // textBoxMirror
            // 
            this.textBoxMirror.Location = new System.Drawing.Point(216, 176);
            this.textBoxMirror.Name = "textBoxMirror";
            this.textBoxMirror.Size = new System.Drawing.Size(340, 20);
            this.textBoxMirror.TabIndex = 2;
            // 
            // buttonAddGroup
            // 
            this.buttonAddGroup.Location = new System.Drawing.Point(8, 204);
            this.buttonAddGroup.Name = "buttonAddGroup";
            this.buttonAddGroup.Size = new System.Drawing.Size(98, 23);
            this.buttonAddGroup.TabIndex = 3;
            this.buttonAddGroup.Text = "Новая группа";
            this.buttonAddGroup.UseVisualStyleBackColor = true;
            this.buttonAddGroup.Click += new System.EventHandler(this.buttonAddGroup_Click);
            // 
            // buttonRemoveGroup
            // 
            this.buttonRemoveGroup.Location = new System.Drawing.Point(110, 204);
            this.buttonRemoveGroup.Name = "buttonRemoveGroup";
            this.buttonRemoveGroup.Size = new System.Drawing.Size(98, 23);
            this.buttonRemoveGroup.TabIndex = 4;
            this.buttonRemoveGroup.Text = "Удалить группу";
            this.buttonRemoveGroup.UseVisualStyleBackColor = true;
            this.buttonRemoveGroup.Click += new System.EventHandler(this.buttonRemoveGroup_Click);
            // 
            // buttonAddMirror
            // 
            this.buttonAddMirror.Location = new System.Drawing.Point(216, 204);
            this.buttonAddMirror.Name = "buttonAddMirror";
            this.buttonAddMirror.Size = new System.Drawing.Size(120, 23);
            this.buttonAddMirror.TabIndex = 5;
            this.buttonAddMirror.Text = "Добавить адрес";
            this.buttonAddMirror.UseVisualStyleBackColor = true;
            this.buttonAddMirror.Click += new System.EventHandler(this.buttonAddMirror_Click);
            // 
            // buttonRemoveMirror
            // 
            this.buttonRemoveMirror.Location = new System.Drawing.Point(340, 204);
            this.buttonRemoveMirror.Name = "buttonRemoveMirror";
            this.buttonRemoveMirror.Size = new System.Drawing.Size(120, 23);
            this.buttonRemoveMirror.TabIndex = 6;
            this.buttonRemoveMirror.Text = "Удалить адрес";
            this.buttonRemoveMirror.UseVisualStyleBackColor = true;
            this.buttonRemoveMirror.Click += new System.EventHandler(this.buttonRemoveMirror_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(8, 240);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(360, 23);
            this.labelStatus.TabIndex = 7;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(378, 240);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(470, 240);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormMirrors
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(564, 271);
            this.Controls.Add(this.listBoxGroups);
            this.Controls.Add(this.listBoxMirrors);
            this.Controls.Add(this.textBoxMirror);
            this.Controls.Add(this.buttonAddGroup);
            this.Controls.Add(this.buttonRemoveGroup);
            this.Controls.Add(this.buttonAddMirror);
            this.Controls.Add(this.buttonRemoveMirror);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMirrors";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Зеркала поисковых систем";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.ListBox listBoxGroups;
        private System.Windows.Forms.ListBox listBoxMirrors;
        private System.Windows.Forms.TextBox textBoxMirror;
        private System.Windows.Forms.Button buttonAddGroup;
        private System.Windows.Forms.Button buttonRemoveGroup;
        private System.Windows.Forms.Button buttonAddMirror;
        private System.Windows.Forms.Button buttonRemoveMirror;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
