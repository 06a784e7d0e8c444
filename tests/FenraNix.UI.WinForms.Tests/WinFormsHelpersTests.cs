/*
 * Checks two WinForms helpers. A background plan executor must run its single step and raise
 * Completed even when started on a bare thread with no synchronization context. A very wide
 * data-URL image scaled down to a 16-pixel icon must still come out at least one pixel tall.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using FenraNix.UI.Drawing;
using FenraNix.UI.Threading;
using FenraNix.UI.WinForms.Threading;
using Xunit;

namespace FenraNix.UI.WinForms.Tests
{
    public class WinFormsHelpersTests
    {
        [Fact]
        public void PlanExecutedFromAThreadWithoutSynchronizationContext_RunsAndCompletes()
        {
            var ran = 0;
            var plan = new ExecutionPlan();
            plan.Steps.Add("Step", () => ran++);
            var executor = new BackgroundPlanExecutor(plan);
            using (var completed = new ManualResetEventSlim())
            {
                executor.Completed += (s, e) => completed.Set();
                // A freshly created Thread has no SynchronizationContext, so Execute and the
                // Completed event run without one.
                var thread = new Thread(executor.Execute);
                thread.Start();
                thread.Join();
                // The timeout makes a missing Completed event fail the test instead of hanging it.
                Assert.True(completed.Wait(5000));
            }
            Assert.Equal(1, ran);
            Assert.Equal(BackgroundPlanExecutorStatus.Completed, executor.Status);
        }

        [Fact]
        public void WideUrlImage_ScaledToAnIconSize_KeepsOnePixelOfHeight()
        {
            string url;
            using (var wide = new Bitmap(100, 1))
            using (var stream = new MemoryStream())
            {
                wide.Save(stream, ImageFormat.Png);
                url = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
            }

            // Scaling a 100x1 image to width 16 gives a height of 16/100 = 0.16, which would round
            // to zero, so the expected height shows the minimum of one pixel.
            var icon = WinFormsTypesConverter.GetIconImage(new UIUrlImage(url), UIIconSize.Size16, IconSizeSerachMode.Any);

            Assert.Equal(new Size(16, 1), icon.Size);
        }
    }
}
