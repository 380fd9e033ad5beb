// Plays the terminal's part: fills PluginContext, creates the plug-in, and disposes it on Enter.
// Arguments: terminal name, restaurant name, department code; with no restaurant name the host has no restaurant.
using System;
using System.Linq;
using Resto.Front.Api;

PluginContext.Log = new TerminalLog(Console.Out);
PluginContext.Operations = new HostOperations(
    new Terminal { Id = Guid.NewGuid(), Name = args.ElementAtOrDefault(0) },
    args.Length > 1 ? new Restaurant { Name = args[1], DepartmentCode = args.ElementAtOrDefault(2) } : null);

var plugin = new Plugin.EntryPoint();
Console.ReadLine();
plugin.Dispose();
