using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorriVo
{
    /// <summary>
    /// The recent-files list: the newest path first, each path once, kept in a text file across
    /// runs and shown as the items of a menu; clicking an item hands its path to the client.
    /// </summary>
    public class MRUManager
    {
        private const int MaxFiles = 10;

        private readonly List<string> files = new List<string>();
        private readonly ItemsControl menu;
        private readonly string listFile;

        public MRUManager(ItemsControl menu, IMRUClient client, string listFile)
        {
            this.menu = menu;
            this.listFile = listFile;
            if (File.Exists(listFile))
                files.AddRange(File.ReadAllLines(listFile).Where(line => line != "").Take(MaxFiles));

            menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
            {
                MenuItem item = e.OriginalSource as MenuItem;
                if (item != null && item != menu && item.Header is string)
                    client.OpenMRUFile((string)item.Header);
            }));
            FillMenu();
        }

        public void Add(string fileName)
        {
            files.Remove(fileName);
            files.Insert(0, fileName);
            if (files.Count > MaxFiles)
                files.RemoveRange(MaxFiles, files.Count - MaxFiles);
            File.WriteAllLines(listFile, files);
            FillMenu();
        }

        private void FillMenu()
        {
            menu.Items.Clear();
            foreach (string file in files)
                menu.Items.Add(file);
        }
    }
}
