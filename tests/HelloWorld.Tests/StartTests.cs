/*
 * Runs the built game as a separate dotnet process with a level file on its command line. The test
 * reads standard output until "Level complete!" appears or 60 s pass, then kills the process and
 * checks that the message arrived.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace FarseerPhysics.HelloWorld.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task ALevelFileGivenOnTheCommandLineIsPlayingAtOnce()
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Path.GetTempPath(),
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "HelloWorld.dll"));
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "tower-hits-chest.xml"));

            using (var game = Process.Start(start))
            {
                // The level's tower shoots at its chest, which completes the level.
                var reading = Task.Run(() =>
                {
                    string output = "", line;
                    // Reads line by line, stopping on the message or at the end of the stream.
                    while (!output.Contains("Level complete!") && (line = game.StandardOutput.ReadLine()) != null)
                        output += line + "\n";
                    return output;
                });
                bool completed = await Task.WhenAny(reading, Task.Delay(TimeSpan.FromSeconds(60))) == reading;
                // The process is killed in both cases, which also ends the stream, so awaiting the
                // reading task below returns.
                game.Kill();
                Assert.True(completed, "the level was not completed");
                Assert.Contains("Level complete!", await reading);
            }
        }
    }
}
