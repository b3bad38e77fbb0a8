using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriteMex.Tests
{
    /// A test's world: the game server stand-in in-process on a free loopback port with a fresh state,
    /// and a device with a fresh data folder that starts at SplashScreen.
    public sealed class Game : IDisposable
    {
        readonly WebApplication server;
        public readonly string Api, Data;
        public PriteMex.Device.Device Device;
        public string Screen;

        public Game()
        {
            // Port 0 lets the OS pick a free port, so tests never clash on one.
            server = PriteMex.GameServer.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            // The bound URL is only known after StartAsync.
            Api = server.Urls.First();
            Data = Directory.CreateTempSubdirectory("pritemex-test").FullName;
            Restart();
        }

        /// Quits the app and starts it again on the same data folder.
        public string Restart()
        {
            // The new device reuses the same server and data folder, so signed-in state and
            // server-side changes carry over.
            Device = new PriteMex.Device.Device(Api, Data);
            return Screen = Device.Start();
        }

        /// Runs device commands, one a line; answers the last screen.
        public string Do(params string[] commands)
        {
            foreach (var c in commands) Screen = Device.Do(c);
            // The leading "\n" also catches a "!! " error line at the very start of the screen.
            Assert.DoesNotContain("\n!! ", "\n" + Screen);
            return Screen;
        }

        public string SignIn(string email = "demo@pritemex.test", string password = "demo123") =>
            Do("tap loginButton", "type emailEditText " + email, "type passwordEditText " + password, "tap signInButton");

        public void Dispose()
        {
            server.StopAsync().GetAwaiter().GetResult();
            // Deletes recursively, including the device's files.
            Directory.Delete(Data, true);
        }
    }
}
