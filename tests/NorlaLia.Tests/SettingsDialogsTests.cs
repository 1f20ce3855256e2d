/*
 * Drives the settings dialogs through their named controls and checks what each one writes back to
 * its XML data file. Each test wraps a data file in a DataFile inside a using block and may seed
 * it with Write or remove it with Delete. It performs its control steps inside DataFile.Drive,
 * then reopens the file through Load to check the saved XML. Controls are reached by name through
 * DataFile.Find, so renaming a control in a form breaks these tests.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorlaLia.Tests
{
    public class SettingsDialogsTests
    {
        /// <summary>
        /// Reads the saved file from disk after the dialog has closed, so the assertions see only
        /// what the form actually wrote.
        /// </summary>
        private static XmlDocument Load(DataFile file)
        {
            var xd = new XmlDocument();
            xd.Load(file.Path);
            return xd;
        }

        [Fact]
        public void FormConfig_SavesTheEditedValueAndKeepsTheDtd()
        {
            using (var config = new DataFile("config/config.xml"))
            {
                DataFile.Drive(new FormConfig(), form =>
                {
                    // FormConfig and FormKeywords both edit config.xml, but each shows only its
                    // own share of the elements: a keyword field must be absent here, as threads
                    // is in FormKeywords.
                    Assert.Empty(form.Controls.Find("yandex_spam_indicator", true));
                    DataFile.Find<TextBox>(form, "threads").Text = "4";
                    DataFile.Click(form, "buttonOk");
                });

                XmlDocument saved = Load(config);
                // GetElementById needs the DTD that declares SSN an ID.
                Assert.Equal("4", saved.GetElementById("threads").InnerText);
                // The untouched TAB attribute must survive the save, so the form may change only
                // the element text.
                Assert.Equal("main", saved.GetElementById("threads").Attributes["TAB"].Value);
            }
        }

        [Fact]
        public void FormKeywords_SavesTheSearchEngineStringsAndTheirQueries()
        {
            using (var config = new DataFile("config/config.xml"))
            {
                DataFile.Drive(new FormKeywords(), form =>
                {
                    Assert.Empty(form.Controls.Find("threads", true));
                    // Cyrillic text checks that non-Latin values reach the file unchanged.
                    DataFile.Find<TextBox>(form, "google_connect_indicator").Text = "Результаты";
                    DataFile.Find<TextBox>(form, "google_connect_indicator_DIAG").Text = "http://www.google.com/search?q=x";
                    DataFile.Click(form, "buttonOk");
                });

                XmlElement saved = Load(config).GetElementById("google_connect_indicator");
                Assert.Equal("Результаты", saved.InnerText);
                // The second text box maps onto the DIAG attribute of the same element, not onto a
                // separate element.
                Assert.Equal("http://www.google.com/search?q=x", saved.GetAttribute("DIAG"));
            }
        }

        [Fact]
        public void FormMirrors_AddsAndRemovesGroupsAndAddresses()
        {
            using (var mirrors = new DataFile("config/mirrors.xml"))
            {
                // Seeds two groups, each with one address; the steps below turn this into the
                // yandex.ru and yandex.com group followed by a new group holding only the google
                // address.
                mirrors.Write("<mirrors><group><mirror>http://yandex.ru/s?text=</mirror></group><group><mirror>http://old/</mirror></group></mirrors>");
                DataFile.Drive(new FormMirrors(), form =>
                {
                    var groups = DataFile.Find<ListBox>(form, "listBoxGroups");
                    groups.SelectedIndex = 0;
                    DataFile.Find<TextBox>(form, "textBoxMirror").Text = "http://yandex.com/s?text=";
                    DataFile.Click(form, "buttonAddMirror");
                    // Selecting the second group before the remove makes the old group the one
                    // dropped, leaving a single group before the new one is added.
                    groups.SelectedIndex = 1;
                    DataFile.Click(form, "buttonRemoveGroup");
                    DataFile.Click(form, "buttonAddGroup");
                    DataFile.Find<TextBox>(form, "textBoxMirror").Text = "http://www.google.com/search?q=";
                    // The asserted result shows this address landing in the group just added, not
                    // in group 0.
                    DataFile.Click(form, "buttonAddMirror");
                    DataFile.Click(form, "buttonOk");
                });

                // Builds one string array per group from the text of its mirror children, in file
                // order.
                var saved = Load(mirrors).GetElementsByTagName("group").Cast<XmlNode>()
                    .Select(g => g.ChildNodes.Cast<XmlNode>().Select(m => m.InnerText).ToArray()).ToArray();
                Assert.Equal(new[] { "http://yandex.ru/s?text=", "http://yandex.com/s?text=" }, saved[0]);
                Assert.Equal(new[] { "http://www.google.com/search?q=" }, saved[1]);
                Assert.Equal(2, saved.Length);
            }
        }

        [Fact]
        public void FormCash_ListsTheEntriesAndDeletesTheSelectedOnes()
        {
            using (var cash = new DataFile("cash/se_result_cash.xml"))
            {
                // Entry k1 has a real file time and two sites, k2 has time zero and one site, so
                // only the first row has a date and a count of 2 to check.
                cash.Write("<cash><request SSN=\"k1\" TIME=\"" + new System.DateTime(2020, 1, 2).ToFileTime() + "\"><site>a</site><site>b</site></request>"
                         + "<request SSN=\"k2\" TIME=\"0\"><site>c</site></request></cash>");
                DataFile.Drive(new FormCash(), form =>
                {
                    var list = DataFile.Find<ListView>(form, "listViewCash");
                    // Column 2 holds the site count and column 1 the time shown as a date; item 0
                    // being k1 shows the rows follow file order.
                    Assert.Equal("2", list.Items[0].SubItems[2].Text);
                    Assert.Contains("2020", list.Items[0].SubItems[1].Text);
                    list.Items[0].Selected = true;
                    DataFile.Click(form, "buttonDelete");
                    DataFile.Click(form, "buttonOk");
                });

                var left = Load(cash).GetElementsByTagName("request").Cast<XmlElement>().Select(r => r.GetAttribute("SSN"));
                Assert.Equal(new[] { "k2" }, left);
            }
        }

        [Fact]
        public void FormBase_RemovesTheSelectedEntries()
        {
            using (var localBase = new DataFile("config/localbase.xml"))
            {
                localBase.Write("<localbase><lbelem>/data/a.txt</lbelem><lbelem>/data/texts</lbelem></localbase>");
                DataFile.Drive(new FormBase(), form =>
                {
                    // Index 0 is /data/a.txt, so only /data/texts should remain after the save.
                    DataFile.Find<ListBox>(form, "listBoxBase").SelectedIndex = 0;
                    DataFile.Click(form, "buttonRemove");
                    DataFile.Click(form, "buttonOk");
                });

                var left = Load(localBase).GetElementsByTagName("lbelem").Cast<XmlNode>().Select(n => n.InnerText);
                Assert.Equal(new[] { "/data/texts" }, left);
            }
        }

        [Fact]
        public void EachDialog_RefusesToSaveAMissingOrEmptyFile()
        {
            using (var config = new DataFile("config/config.xml"))
            using (var mirrors = new DataFile("config/mirrors.xml"))
            using (var cash = new DataFile("cash/se_result_cash.xml"))
            using (var localBase = new DataFile("config/localbase.xml"))
            {
                // An empty file and a deleted file are the two failure cases, mixed across the
                // four files; the first two dialogs both read the empty config.xml.
                config.Write("");
                mirrors.Delete();
                cash.Write("");
                localBase.Delete();
                foreach (Form dialog in new Form[] { new FormConfig(), new FormKeywords(), new FormMirrors(), new FormCash(), new FormBase() })
                {
                    DataFile.Drive(dialog, form =>
                    {
                        // On a failed load each dialog must disable OK and put a message starting
                        // with the load failure text into its status label.
                        Assert.False(DataFile.Find<Button>(form, "buttonOk").Enabled);
                        Assert.StartsWith("Не удалось загрузить", DataFile.Find<Label>(form, "labelStatus").Text);
                    });
                }
            }
        }
    }
}
