/*
 * A wait dialog whose constructor starts a background thread that sleeps ten seconds, then closes
 * the form through BeginInvoke if its window handle exists.
 */
using System.Threading;

using System.Windows.Forms;

namespace _minoLia
{
    public partial class Form_PleaseWait2 : Form
    {
        Thread mCountDownThread;

        public Form_PleaseWait2()
        {
            InitializeComponent();

            mCountDownThread = new Thread(new ThreadStart(CountDown));
            mCountDownThread.Start();

        }

        void CountDown()
        {
            Thread.Sleep(10000);
            if (IsHandleCreated) this.BeginInvoke(new MethodInvoker(Close));
        }




    }
}
