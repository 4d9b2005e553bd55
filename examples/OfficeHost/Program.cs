/*
 * Plays an Office host against the add-in from the command line. args[0] is the host name, args[1]
 * the document path, and an optional args[2] the id of a ribbon control to click; fewer than two
 * arguments throw IndexOutOfRangeException. After AddinModule.AddinRegister, each type in
 * ADXAddinModule.RegisteredAddins is created and connected to the host's application object. Each
 * is then asked for its ribbon XML and command bars, clicked if asked, and disconnected.
 */
using System;
using AddinExpress.MSO;
using DalvoZa.OfficeAddinModule;
using Microsoft.Office.Interop;

namespace OfficeHost
{
    /// <summary>
    /// Does what the installer and an Office host do with the add-in, through the stand-ins:
    /// OfficeHost.exe HOST DOCUMENT [VERB]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string hostName = args[0];
            string document = args[1];

            AddinModule.AddinRegister(typeof(AddinModule));
            foreach (Type addin in ADXAddinModule.RegisteredAddins)
            {
                var module = (ADXAddinModule)Activator.CreateInstance(addin);
                // A host name that is not a key of the Applications table makes Create throw
                // KeyNotFoundException; the version and window handle passed here are fixed
                // values.
                module.ADXConnect(Applications.Create(hostName, document), hostName, "16.0", new IntPtr(0x10010));

                Console.WriteLine(module.ADXGetCustomUI(hostName));
                foreach (ADXCommandBar bar in module.CommandBars)
                {
                    Console.WriteLine("command bar {0} ({1}), visible: {2}", bar.CommandBarName, bar.Description, bar.Visible);
                    foreach (ADXCommandBarButton button in bar.Controls)
                        Console.WriteLine("  button {0}: {1} [{2}]", button.Caption, button.TooltipText, button.Parameter);
                }

                if (args.Length > 2)
                    module.ADXRibbonClick(args[2]);
                module.ADXDisconnect();
            }
        }
    }
}
