// Stand-in for the terminal's plug-in API (Resto.Front.Api), which no registry serves: only what src/ uses,
// and one plain host that the terminal's part plays (the example and the tests fill PluginContext with it).
using System;
using System.IO;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public sealed class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
    }

    /// <summary>
    /// The terminal log: writes each message with its level to a TextWriter.
    /// </summary>
    public sealed class TerminalLog
    {
        private readonly TextWriter _writer;

        public TerminalLog(TextWriter writer)
        {
            _writer = writer;
        }

        public void Info(string message) => Write("Info", message);
        public void Warn(string message) => Write("Warn", message);
        public void Error(string message) => Write("Error", message);
        public void Error(string message, Exception exception) => Write("Error", message + Environment.NewLine + exception);

        private void Write(string level, string message)
        {
            lock (_writer)
            {
                _writer.WriteLine($"{level}: {message}");
            }
        }
    }

    public sealed class HostOperations
    {
        private readonly Terminal _terminal;
        private readonly Restaurant _restaurant;

        public HostOperations(Terminal terminal, Restaurant restaurant)
        {
            _terminal = terminal;
            _restaurant = restaurant;
        }

        public Terminal GetHostTerminal() => _terminal;
        public Restaurant GetHostRestaurant() => _restaurant;
    }

    /// <summary>
    /// Filled by the terminal before it creates the plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static TerminalLog Log { get; set; }
        public static HostOperations Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
