namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The synonym lists: how many lines the built-in and the user lists hold, the user synonyms,
    /// and the import of a text file whose lines are added to config/user_sinonims.txt as new
    /// groups.
    /// </summary>
    public class FormSynImp : FormListImport
    {
        public FormSynImp()
        {
            this.Text = "Импорт синонимов";
            ShowLists();
        }

        protected override void ShowLists()
        {
            labelCounts.Text = "Синонимов в программе: " + SynMethods.CountSyns(appDir, "config/sinonims.txt")
                             + ", пользовательских: " + SynMethods.CountSyns(appDir, "config/user_sinonims.txt");
            textBoxList.Text = string.Join("\r\n", SynMethods.LoadSynsLines(appDir, true, false, false));
        }

        protected override string Import(string fileName)
        {
            // Each line of the file is a group of synonyms; "::" before it makes LoadSyns add it
            // as a new group.
            string[] groups = File.ReadAllLines(fileName).Select(line => line.Trim()).Where(line => line != "").ToArray();
            if (groups.Length == 0)
            {
                return "В файле нет синонимов";
            }
            AppendLines(appDir + "config/user_sinonims.txt", groups.Select(group => "::" + group).ToArray());
            return "Добавлено групп: " + groups.Length;
        }
    }
}
