/*
 * Tests of the shared dialogs in Globals, run under Xvfb. Each dialog is modal, so it runs on its
 * own STA thread while a WinForms timer on that thread closes or answers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PinFlux;
using Xunit;

namespace PinFlux.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Runs show on a new STA thread with a timer that calls answer every 100 ms until it returns
        /// true; fails if show has not returned within 10 s.
        /// </summary>
        private static void RunModal(Action show, Func<bool> answer)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => { if (answer()) timer.Stop(); };
                timer.Start();
                try { show(); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(10000), "the dialog was still open after 10 s");
            if (error != null)
                throw error;
        }

        [Fact]
        public void HideWaitClosesTheFormShowWaitOpened()
        {
            Globals.Wait = null;
            Globals.HideWait();
            bool shown = false;
            RunModal(Globals.ShowWait, () =>
            {
                if (Globals.Wait == null || !Globals.Wait.Visible)
                    return false;
                shown = true;
                Globals.HideWait();
                return true;
            });
            Assert.True(shown);
            Assert.False(Globals.Wait.Visible);
        }

        [Fact]
        public void UpgradeMessageAnsweredNoClosesAndOpensNothing()
        {
            List<string> seen = new List<string>();
            Func<bool> answerNo = () =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                if (box == null)
                    return false;
                List<Button> buttons = box.Controls.OfType<Button>().ToList();
                seen.Add(box.Text + ": " + string.Join("/", buttons.Select(b => b.Text)));
                buttons.First(b => b.Text == "No").PerformClick();
                return true;
            };
            RunModal(Globals.ShowUpgradeMessage, answerNo);
            RunModal(() => Globals.ShowUpgradeMessage("Upgrade now?", "Limit"), answerNo);
            Assert.Equal(new[] { "Today's Limit Exceeded!: Yes/No", "Limit: Yes/No" }, seen);
            Assert.Empty(Application.OpenForms);
        }
    }
}
