// Stand-in for UnityEngine's Ping: a TCP connect time to this machine's backend (headless player).
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Every remote host is the backend at Headless.EngineSettings.HttpBase here (as for WWW), so the
    // round trip measured is a TCP connect to it, in the background: time in milliseconds, or -1 when
    // the connect fails or takes over two seconds.
    public sealed class Ping
    {
        private volatile bool done;
        private int milliseconds = -1;

        public Ping(string address)
        {
            Task.Run(Measure);
        }

        public bool isDone
        {
            get { return done; }
        }

        public int time
        {
            get { return done ? milliseconds : -1; }
        }

        private async Task Measure()
        {
            try
            {
                Uri target = new Uri(Headless.EngineSettings.HttpBase);
                using (TcpClient tcp = new TcpClient())
                {
                    Stopwatch clock = Stopwatch.StartNew();
                    Task connect = tcp.ConnectAsync(target.Host, target.Port);
                    if (await Task.WhenAny(connect, Task.Delay(2000)) == connect && tcp.Connected)
                    {
                        milliseconds = (int)clock.ElapsedMilliseconds;
                    }
                }
            }
            catch (Exception)
            {
                milliseconds = -1;
            }
            done = true;
        }
    }
}
