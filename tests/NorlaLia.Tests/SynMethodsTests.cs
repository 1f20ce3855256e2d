/*
 * Checks how SynMethods reads synonym groups, word forms and spell lists from text files under an
 * application folder. Each test builds a fresh temporary folder with MakeAppDir, fills its five
 * config files, and passes that folder to the methods under test.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace NorlaLia.Tests
{
    public class SynMethodsTests
    {
        private static string MakeAppDir(string synonyms, string userSynonyms, string forms, string spell, string userSpell)
        {
            // The trailing slash lets the helper append config paths by plain string
            // concatenation.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir + "config");
            File.WriteAllText(dir + "config/sinonims.txt", synonyms);
            File.WriteAllText(dir + "config/user_sinonims.txt", userSynonyms);
            File.WriteAllText(dir + "config/sinonims_forms.txt", forms);
            File.WriteAllText(dir + "config/spell.txt", spell);
            File.WriteAllText(dir + "config/user_spell.txt", userSpell);
            return dir;
        }

        [Fact]
        public void LoadSyns_MergesUserOverridesIntoTheGroups()
        {
            // The base file separates words with both bar and comma. The user line before :: names
            // an existing group and replaces it with the part after. A line starting with :: adds
            // a new group, and the blank last line yields the empty group checked as syns[3].
            string dir = MakeAppDir("большой|крупный|огромный\nбыстро,скоро\n",
                                    "большой, крупный, огромный::большой, великий\n::новый,свежий\n\n", "", "", "");

            List<List<string>> syns = SynMethods.LoadSyns(dir);

            Assert.Equal(new[] { "большой", "великий" }, syns[0]);
            Assert.Equal(new[] { "быстро", "скоро" }, syns[1]);
            Assert.Equal(new[] { "новый", "свежий" }, syns[2]);
            Assert.Empty(syns[3]);
            // With these flags only the two groups of the base file come back, and CountSyns
            // counts the same two lines.
            Assert.Equal(2, SynMethods.LoadSyns(dir, false, true).Count);
            Assert.Equal(2, SynMethods.CountSyns(dir, "config/sinonims.txt"));
        }

        [Fact]
        public void LoadSynsLines_CanDropTheReplacedPart()
        {
            string dir = MakeAppDir("а|б\n", "а,б::а,в\n::г,д\n", "", "", "");

            Assert.Equal(new[] { "а|б", "а,б::а,в", "::г,д" }, SynMethods.LoadSynsLines(dir, false, false, false));
            // With these flags the base group replaced by the user line is left out and only the
            // parts after :: are returned.
            Assert.Equal(new[] { "а,в", "г,д" }, SynMethods.LoadSynsLines(dir, true, false, true));
        }

        [Fact]
        public void LoadSynsForms_TrimsEachForm()
        {
            // Forms may be split by a bar or a comma, with spaces around each one.
            string dir = MakeAppDir("", "", "работа | работы,работе\n", "", "");

            Assert.Equal(new[] { "работа", "работы", "работе" }, SynMethods.LoadSynsForms(dir)[0]);
        }

        [Fact]
        public void SpellLists_AreReadLineByLine()
        {
            string dir = MakeAppDir("", "", "", " текст \nслово\n", "мое\n");

            Assert.Equal(new[] { "текст", "слово" }, SynMethods.LoadSpell(dir));
            // LoadSpell trims each line, while LoadSpellLines keeps the spaces as written.
            Assert.Equal(new[] { " текст ", "слово" }, SynMethods.LoadSpellLines(dir));
            Assert.Equal(new[] { "мое" }, SynMethods.LoadUserSpell(dir));
        }
    }
}
