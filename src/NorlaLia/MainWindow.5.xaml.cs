using System;
using System.ComponentModel;
using Microsoft.Windows.Controls.Ribbon;
using NorriVo;

namespace NorlaLia
{
    public partial class MainWindow : RibbonWindow, IMRUClient
    {
        private void stageTimer(object sender, EventArgs e) { }
        private void highlightTimer(object sender, EventArgs e) { }
        private void bgThreadPrepair(object sender, DoWorkEventArgs e) { }
        private void bgThreadPrepairUrls(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain1(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain2(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain3(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain3Remote(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain4(object sender, DoWorkEventArgs e) { }
        private void bgThreadMain4Url(object sender, DoWorkEventArgs e) { }
        private void bgThreadSpell(object sender, DoWorkEventArgs e) { }
        private void bgThreadProgress0(object sender, ProgressChangedEventArgs e) { }
        private void bgThreadProgress1(object sender, ProgressChangedEventArgs e) { }
        private void bgThreadProgress2(object sender, ProgressChangedEventArgs e) { }
        private void bgThreadProgress3(object sender, ProgressChangedEventArgs e) { }
        private void bgThreadProgress4(object sender, ProgressChangedEventArgs e) { }
        private void bgThreadStart1(object sender, RunWorkerCompletedEventArgs e) { }
        private void bgThreadContinueUrl(object sender, RunWorkerCompletedEventArgs e) { }
        private void bgThreadSpellFinished(object sender, RunWorkerCompletedEventArgs e) { }
    }
}
