/*
 * Entry point that initializes AppKit and runs the application loop, printing any exception that
 * escapes either call to the console.
 */
using AppKit;

using System;
using AltaRio.Core;

namespace AltaRio
{
    class MainClass
    {
        static void Main(string[] args)
        {
            try
            {
                NSApplication.Init();

                NSApplication.Main(args);
            }
            catch (Exception ex)
            {
                Console.Write(ex.ToString());
            }
        }
    }
}
