namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The spelling lists: how many words config/spell.txt and config/user_spell.txt hold, the
    /// built-in words, and the import of a text file whose words are added to user_spell.txt, one
    /// to a line, each word once.
    /// </summary>
    public class FormSpellImp : FormListImport
    {
        public FormSpellImp()
        {
            this.Text = "Импорт слов для проверки орфографии";
            ShowLists();
        }

        protected override void ShowLists()
        {
            labelCounts.Text = "Слов в словаре программы: " + SynMethods.CountSyns(appDir, "config/spell.txt")
                             + ", пользовательских: " + SynMethods.CountSyns(appDir, "config/user_spell.txt");
            textBoxList.Text = string.Join("\r\n", SynMethods.LoadSpellLines(appDir));
        }

        protected override string Import(string fileName)
        {
            // Words are kept in lower case, as the spelling check compares them.
            string[] known = File.ReadAllLines(appDir + "config/user_spell.txt").Select(line => line.Trim()).ToArray();
            string[] words = HtmlRemoval.allToLower(HtmlRemoval.RemoveDigits(File.ReadAllText(fileName)))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().Where(word => !known.Contains(word)).ToArray();
            if (words.Length == 0)
            {
                return "В файле нет новых слов";
            }
            AppendLines(appDir + "config/user_spell.txt", words);
            return "Добавлено слов: " + words.Length;
        }
    }
}
