// Stand-in for the MessageBoxEx library (Utils.MessageBoxExLib), which no package registry serves:
// a Windows Forms message box with added buttons, an icon and a "save response" box.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Utils.MessageBoxExLib
{
    public enum MessageBoxExIcon
    {
        None,
        Question,
    }

    public class MessageBoxExButton
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string HelpText { get; set; }
    }

    public class MessageBoxEx
    {
        private readonly List<MessageBoxExButton> buttons = new List<MessageBoxExButton>();

        internal MessageBoxEx(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxExIcon Icon { get; set; }
        public string SaveResponseText { get; set; }
        public bool AllowSaveResponse { get; set; }

        public void AddButton(MessageBoxExButton button)
        {
            buttons.Add(button);
        }

        /// <summary>
        /// Shows the box and returns the Value of the clicked button, or null when it is closed
        /// without one.
        /// </summary>
        public string Show()
        {
            string result = null;
            using (var form = new Form())
            {
                form.Text = Caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(400, 150);

                var text = new Label { Text = Text, Location = new Point(60, 12), Size = new Size(330, 60) };
                form.Controls.Add(text);
                if (Icon == MessageBoxExIcon.Question)
                {
                    form.Controls.Add(new PictureBox { Image = SystemIcons.Question.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
                }

                var save = new CheckBox { Text = SaveResponseText, Visible = AllowSaveResponse, Location = new Point(12, 118), AutoSize = true };
                form.Controls.Add(save);

                var tips = new ToolTip();
                int x = 12;
                foreach (MessageBoxExButton b in buttons)
                {
                    var button = new Button { Text = b.Text, Location = new Point(x, 82), Size = new Size(90, 25) };
                    tips.SetToolTip(button, b.HelpText);
                    string value = b.Value;
                    button.Click += delegate
                    {
                        result = value;
                        form.Close();
                    };
                    form.Controls.Add(button);
                    x += 96;
                }

                form.ShowDialog();
                if (save.Checked && result != null)
                {
                    MessageBoxExManager.SaveResponse(this, result);
                }
            }
            return result;
        }
    }

    public static class MessageBoxExManager
    {
        private static readonly Dictionary<string, string> savedResponses = new Dictionary<string, string>();

        public static MessageBoxEx CreateMessageBox(string name)
        {
            return new MessageBoxEx(name);
        }

        /// <summary>
        /// The response saved when the user ticked the save box, else null.
        /// </summary>
        public static string GetSavedResponse(MessageBoxEx messageBox)
        {
            string response;
            return savedResponses.TryGetValue(messageBox.Name, out response) ? response : null;
        }

        internal static void SaveResponse(MessageBoxEx messageBox, string response)
        {
            savedResponses[messageBox.Name] = response;
        }
    }
}
