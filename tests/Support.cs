using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Example;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game through the example's scene, with the identity service replacement running
    /// on 127.0.0.1, and plays the first start (consent, real-name check) as a player would.
    /// </summary>
    public static class Game
    {
        public const string AdultId = "110101199003073511";
        /// <summary>Born 15 years ago today, so a minor whatever the date.</summary>
        public static readonly string MinorId = WithCheckDigit("440305" + DateTime.Today.AddYears(-15).ToString("yyyyMMdd") + "002");

        // GB 11643: the 17 digits weighted by 2^(17-i) mod 11, the sum mod 11 picking the check character.
        static string WithCheckDigit(string digits)
        {
            int sum = 0;
            for (int i = 0; i < 17; i++)
            {
                sum += (digits[i] - '0') * ((1 << (17 - i)) % 11);
            }
            return digits + "10X98765432"[sum % 11];
        }

        static Process service;

        /// <summary>Everything the game printed since the last Start.</summary>
        public static StringWriter Log { get; private set; }

        public static string DataPath { get; private set; }

        static Game()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.csproj")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Directory.SetCurrentDirectory(dir);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Service(true);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Service(false);
            Environment.SetEnvironmentVariable("IDENTITY_SERVICE_URL", "http://127.0.0.1:" + port);
        }

        static int port;

        /// <summary>Starts or stops the identity service replacement.</summary>
        public static void Service(bool running)
        {
            if (!running)
            {
                service.Kill();
                service.WaitForExit();
                return;
            }
            service = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "IdentityService.dll") + " " + port)
            {
                RedirectStandardOutput = true,
            });
            service.StandardOutput.ReadLine();
        }

        /// <summary>The game as a new install starts it, stopped in front of the consent screen.</summary>
        public static Commands Fresh(string dataPath = null, Action setup = null)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("bottle").FullName;
            Log = new StringWriter();
            Console.SetOut(Log);
            return Commands.Start(DataPath, setup);
        }

        /// <summary>A new install, past the consent and the real-name check with the given ID.</summary>
        public static Commands Start(string id = AdultId, Action setup = null)
        {
            var game = Fresh(null, setup);
            Run(game, "click Next", "click Next", "click Start", "frames 2", "type Name 张三", "type ID " + id, "click Confirm", "frames 2");
            return game;
        }

        public static void Run(Commands game, params string[] lines)
        {
            foreach (var line in lines)
            {
                game.Run(line);
            }
        }

        public static EUIType Top => UIController.Instance.TopScreen.ScreenType;
    }
}
