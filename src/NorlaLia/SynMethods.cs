/*
 * Reads the word lists kept under a config folder of the application directory: the base and user
 * synonym files, the spell lists and a file of word forms. Paths are made by appending a relative
 * name to appDir, so appDir must end with a separator. The group loaders split each line on "|"
 * and "," into one list of words, while the line loaders return lines as read. Every loader except
 * CountSyns catches any error, shows its message in a message box and returns what it had read so
 * far, so a missing file gives an empty or partial list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace NorlaLia
{
    public static class SynMethods
    {
        /// <summary>
        /// Counts every line in appDir + fileName, empty ones included; unlike the loaders it has
        /// no catch, so a missing file throws to the caller.
        /// </summary>
        public static int CountSyns(string appDir, string fileName)
        {
            int i = 0;
            StreamReader myFile = new StreamReader(appDir + fileName);
            while (myFile.ReadLine() != null)
            {
                i += 1;
            }
            myFile.Close();
            return i;
        }

        /// <summary>
        /// With both flags false, base groups are loaded first and the user lines are then applied
        /// on top of them.
        /// </summary>
        public static List<List<string>> LoadSyns(string appDir)
        {
            List<List<string>> syns = new List<List<string>>();
            syns = LoadSyns(appDir, false, false);
            return syns;
        }

        /// <summary>
        /// Reads the same file as LoadSpell, but keeps each line untrimmed.
        /// </summary>
        public static List<string> LoadSpellLines(string appDir)
        {
            List<string> syns = new List<string>();
            try
            {
                string line;
                StreamReader sr = null;
                sr = new StreamReader(appDir + "config/spell.txt");
                while ((line = sr.ReadLine()) != null)
                {
                    syns.Add(line);
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return syns;
        }

        /// <summary>
        /// userOnly skips the base file and basicOnly skips the user file; with userNoPre each user
        /// line is cut down to the text after its first "::" and before any second one, so
        /// "a,b::c,d" gives "c,d".
        /// </summary>
        public static List<string> LoadSynsLines(string appDir, bool userOnly, bool basicOnly, bool userNoPre)
        {
            List<string> syns = new List<string>();
            try
            {
                string line;
                string[] deli = { "::" };
                StreamReader sr = null;
                if (!userOnly)
                {
                    sr = new StreamReader(appDir + "config/sinonims.txt");
                    while ((line = sr.ReadLine()) != null)
                    {
                        syns.Add(line);
                    }
                    sr.Close();
                }
                if (!basicOnly)
                {
                    sr = new StreamReader(appDir + "config/user_sinonims.txt");
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (userNoPre)
                        {
                            string[] nopre = line.Split(deli, StringSplitOptions.None);
                            // A user line without "::" has nothing after it and gives "".
                            syns.Add(nopre.Length > 1 ? nopre[1] : "");
                        }
                        else
                        {
                            syns.Add(line);
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return syns;
        }

        /// <summary>
        /// Each line is trimmed, so indentation or trailing spaces in the file do not reach
        /// callers.
        /// </summary>
        public static List<string> LoadSpell(string appDir)
        {
            List<string> spells = new List<string>();
            try
            {
                spells.Clear();
                string line;
                StreamReader sr = null;
                sr = new StreamReader(appDir + "config/spell.txt");
                while ((line = sr.ReadLine()) != null)
                {
                    spells.Add(line.Trim());
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return spells;
        }

        /// <summary>
        /// Loads only the user spell list
        /// </summary>
        public static List<string> LoadUserSpell(string appDir)
        {
            List<string> spells = new List<string>();
            try
            {
                spells.Clear();
                string line;
                StreamReader sr = null;
                // Reads user_spell.txt only, trimming entries like LoadSpell; the base spell file
                // is not merged in.
                sr = new StreamReader(appDir + "config/user_spell.txt");
                while ((line = sr.ReadLine()) != null)
                {
                    spells.Add(line.Trim());
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return spells;
        }

        /// <summary>
        /// Builds one group per line. Base lines are split but not trimmed. User lines have the
        /// form "old::new": the old group is looked up and replaced in place by the new one, or the
        /// new group is appended when no match is found.
        /// </summary>
        public static List<List<string>> LoadSyns(string appDir, bool userOnly, bool basicOnly)
        {
            List<List<string>> syns = new List<List<string>>();
            try
            {
                syns.Clear();
                string line;
                string[] deli = { "|", "," };
                string[] deli2 = { "::" };
                StreamReader sr = null;
                if (!userOnly)
                {
                    sr = new StreamReader(appDir + "config/sinonims.txt");
                    while ((line = sr.ReadLine()) != null)
                    {
                        // An empty base line gives an empty group, since RemoveEmptyEntries leaves
                        // nothing.
                        string[] wordSplit = line.Split(deli, StringSplitOptions.RemoveEmptyEntries);
                        List<string> wordSplitToList = new List<string>();
                        for (int i = 0; i < wordSplit.Length; i++)
                        {
                            wordSplitToList.Add(wordSplit[i]);
                        }
                        syns.Add(wordSplitToList);
                    }
                    sr.Close();
                }
                if (!basicOnly)
                {
                    sr = new StreamReader(appDir + "config/user_sinonims.txt");
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] wordSplit = line.Split(deli2, StringSplitOptions.None);
                        int setBackNormalWordsIndex = -1;
                        List<string> wordSplitToList = new List<string>();
                        // A user line without "::", an empty one too, adds an empty group, so
                        // positions in the result still follow the user file's lines.
                        if (wordSplit.Length == 1)
                        {
                            syns.Add(wordSplitToList);
                            continue;
                        }
                        else if (wordSplit[1] == "DEL" & wordSplit[0] == "")
                        {
                            syns.Add(wordSplitToList);
                            continue;
                        }
                        // Only the parts before and after the first "::" are used; text after a
                        // second "::" is ignored.
                        string[] wordSplit1 = wordSplit[0].Split(deli, StringSplitOptions.RemoveEmptyEntries);
                        string[] wordSplit2 = wordSplit[1].Split(deli, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < wordSplit1.Length; i++)
                        {
                            wordSplitToList.Add(wordSplit1[i].Trim());
                        }
                        // An empty old side skips the search, so the new group is appended.
                        if (wordSplitToList.Count > 0)
                        {
                            for (int i = 0; i < syns.Count; i++)
                            {
                                // A match needs the same word count and the same first word; the
                                // other words are not compared. Since the count is above zero
                                // here, syns[i][0] always exists. Example: base "a|b,c" gives [a,
                                // b, c]; user "a,b,c::a,d" matches it and that group becomes [a,
                                // d]. Groups added by earlier user lines can match too, as they
                                // are already in syns.
                                if (syns[i].Count == wordSplitToList.Count && syns[i][0] == wordSplitToList[0])
                                {
                                    setBackNormalWordsIndex = i;
                                    break;
                                }
                            }
                        }
                        // Reusing the list is harmless because it is not stored in syns yet; from
                        // here on it holds the new side.
                        wordSplitToList.Clear();
                        for (int i = 0; i < wordSplit2.Length; i++)
                        {
                            wordSplitToList.Add(wordSplit2[i].Trim());
                        }
                        if (setBackNormalWordsIndex > -1)
                        {
                            // Replacing in place keeps the group at its original position.
                            syns[setBackNormalWordsIndex] = wordSplitToList;
                        }
                        else
                        {
                            syns.Add(wordSplitToList);
                        }
                    }
                    sr.Close();
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return syns;
        }

        /// <summary>
        /// Loads word forms like abgehalten - abhalten
        /// </summary>
        public static List<List<string>> LoadSynsForms(string appDir)
        {
            List<List<string>> syns = new List<List<string>>();
            try
            {
                syns.Clear();
                string line;
                string[] deli = { "|", "," };
                StreamReader sr = null;
                sr = new StreamReader(appDir + "config/sinonims_forms.txt");
                while ((line = sr.ReadLine()) != null)
                {
                    // Words here are trimmed, unlike the words of base synonym groups.
                    string[] wordSplit = line.Split(deli, StringSplitOptions.RemoveEmptyEntries);
                    List<string> wordSplitToList = new List<string>();
                    for (int i = 0; i < wordSplit.Length; i++)
                    {
                        wordSplitToList.Add(wordSplit[i].Trim());
                    }
                    syns.Add(wordSplitToList);
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            return syns;
        }
    }
}
