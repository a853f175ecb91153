/*
 * Checks Desktop.CaptureImage on a real screen: each capture opens a red borderless window at
 * Window on a UI thread of its own, waits until it is shown and half a second more, captures, then
 * closes the window on its thread and joins it.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MaxTool;
using Xunit;

// Runs under Xvfb started with -wr (a white screen); a borderless red window at a known place
// gives the capture something to find.
public class CaptureTests
{
    static readonly Rectangle Window = new Rectangle(300, 200, 200, 100);

    static Bitmap CaptureWithWindow(Rectangle selection, Size size, string watermark)
    {
        Form form = null;
        var shown = new ManualResetEvent(false);
        var ui = new Thread(() =>
        {
            form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, BackColor = Color.Red, Bounds = Window };
            form.Shown += (s, e) => { Application.DoEvents(); shown.Set(); };
            Application.Run(form);
        });
        ui.Start();
        Assert.True(shown.WaitOne(10000));
        Thread.Sleep(500);
        try { return new Desktop().CaptureImage(selection, size, watermark); }
        finally { form.Invoke(new MethodInvoker(form.Close)); ui.Join(); }
    }

    static bool IsRed(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }

    [Fact]
    public void CapturesTheSelectionScaledToFitWithItsAspect()
    {
        var selection = new Rectangle(250, 150, 400, 200);
        Bitmap bmp = CaptureWithWindow(selection, new Size(200, 200), "");
        // The scale is min(200/400, 200/200) = 0.5, so 400x200 becomes 200x100; the window, at
        // (50, 50) inside the selection with size 200x100, lands on (25, 25) to (125, 75), which
        // holds the two red pixels but not the two white ones.
        Assert.Equal(new Size(200, 100), bmp.Size);
        Assert.True(IsRed(bmp.GetPixel(50, 50)));     // the window's middle, halved
        Assert.True(IsRed(bmp.GetPixel(110, 35)));
        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(10, 10).ToArgb());   // screen around it
        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(190, 90).ToArgb());
    }

    [Fact]
    public void DrawsTheWatermarkOnlyWhenGiven()
    {
        var white = new Rectangle(600, 400, 300, 200);
        // This area lies below and to the right of the window, so without a watermark every pixel
        // stays white.
        Assert.Equal(0, DarkPixels(CaptureWithWindow(white, white.Size, "")));
        Assert.True(DarkPixels(CaptureWithWindow(white, white.Size, "WATERMARK")) > 100);
    }

    static int DarkPixels(Bitmap bmp)
    {
        int n = 0;
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
                if (bmp.GetPixel(x, y).R < 200) n++;
        return n;
    }
}
