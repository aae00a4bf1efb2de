// Example: asks the COM time-stamp service for the time. Needs the registered COM server
// (Windows); elsewhere the creation fails and the error is printed.
using System;
using MelviRen;

internal static class Program
{
    private static int Main()
    {
        try
        {
            TimeStamp ts = new TimeStamp();
            Console.WriteLine("time: " + ts.GetTime().ToString("yyyy-MM-dd HH:mm:ss"));
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
            return 1;
        }
    }
}
