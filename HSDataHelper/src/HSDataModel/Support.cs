/*
 * Turns integer or string status codes into localized display words. Each method builds a
 * ResourceManager over the assembly's HSDataHelper.Properties.Resources, checks the code and
 * returns the resource string for one key in the current thread's UI culture. Codes outside the
 * known set fall back to a fixed key instead of failing, so a key is chosen for any input except a
 * null string.
 */
namespace HSDataHelper.HSDataModel
{
    using System;
    using System.Resources;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    public class Support
    {
        /// <summary>
        /// Only the exact text "0" selects OFF. Any other string, such as "00", " 0" or "1", yields
        /// ON, and a null status throws because Equals is called on it.
        /// </summary>
        public static string ConvertOnOff(string status)
        {
            // A new ResourceManager is created on every call, and no instance is shared between
            // methods.
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            if (status.Equals("0"))
            {
                // The UI culture is passed explicitly, so the word follows the calling thread's
                // language setting.
                return (rm.GetString("OFF", Thread.CurrentThread.CurrentUICulture));
            }

            return (rm.GetString("ON", Thread.CurrentThread.CurrentUICulture));
        }

        public static string ConvertOnOff(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // Zero gives OFF, and every other value, including negatives like -1, gives ON.
            if (status == 0)
            {
                return (rm.GetString("OFF", Thread.CurrentThread.CurrentUICulture));
            }

            return (rm.GetString("ON", Thread.CurrentThread.CurrentUICulture));
        }

        public static string ConvertYesNo(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // This uses the same zero-versus-nonzero rule as ConvertOnOff, so 2 returns YES.
            if (status == 0)
            {
                return (rm.GetString("NO", Thread.CurrentThread.CurrentUICulture));
            }

            return (rm.GetString("YES", Thread.CurrentThread.CurrentUICulture));
        }

        public static string ConvertCarrierGas(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // Codes 0 through 4 each map to their own key. Any other value, such as 7 or -1, falls
            // through to default and returns the same Helium word as 0.
            switch (status)
            {
                case 0:
                    return (rm.GetString("Helium", Thread.CurrentThread.CurrentUICulture));
                case 1:
                    return (rm.GetString("Nitrogen", Thread.CurrentThread.CurrentUICulture));
                case 2:
                    return (rm.GetString("Hydrogen", Thread.CurrentThread.CurrentUICulture));
                case 3:
                    return (rm.GetString("Air", Thread.CurrentThread.CurrentUICulture));
                case 4:
                    return (rm.GetString("ArgonMethane", Thread.CurrentThread.CurrentUICulture));
                default:
                    return (rm.GetString("Helium", Thread.CurrentThread.CurrentUICulture));
            }
        }

        public static string ConvertMode(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // Codes 0 through 5 select distinct keys, and out-of-range codes return the Constant
            // word, the same as code 0.
            switch(status)
            {
                case 0:
                    return (rm.GetString("Constant", Thread.CurrentThread.CurrentUICulture));
                case 1:
                    return (rm.GetString("Progressive", Thread.CurrentThread.CurrentUICulture));
                case 2:
                    return (rm.GetString("MHE", Thread.CurrentThread.CurrentUICulture));
                case 3:
                    return (rm.GetString("Trap", Thread.CurrentThread.CurrentUICulture));
                case 4:
                    return (rm.GetString("TrapClean", Thread.CurrentThread.CurrentUICulture));
                case 5:
                    return (rm.GetString("TrapTest", Thread.CurrentThread.CurrentUICulture));
                default:
                    return (rm.GetString("Constant", Thread.CurrentThread.CurrentUICulture));
            }
        }

        public static string ConvertInjMode(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // Zero means Time, and any nonzero code, such as 1 or 5, means Volume.
            if (status == 0)
            {
                return (rm.GetString("Time", Thread.CurrentThread.CurrentUICulture));
            }

            return (rm.GetString("Volume", Thread.CurrentThread.CurrentUICulture));
        }

        public static string ConvertkPaPsi(int status)
        {
            ResourceManager rm = new ResourceManager("HSDataHelper.Properties.Resources",
                                Assembly.GetExecutingAssembly());

            // Zero selects kPa and any other code selects psi, so a bad unit code has no error
            // path.
            if (status == 0)
            {
                return (rm.GetString("kPa", Thread.CurrentThread.CurrentUICulture));
            }

            return (rm.GetString("psi", Thread.CurrentThread.CurrentUICulture));
        }
    }
}
