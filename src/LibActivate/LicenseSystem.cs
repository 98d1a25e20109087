/*
 * The product's license system: it holds how the user chose to license the product and fires its
 * Changed signal each time that choice is set, which every open LicensingDialog is connected to.
 * Its native state is released at process exit through ModuleUninitializer, as module state is.
 */
using System;

namespace LibActivate
{
  public enum LicensingChoice
  {
    None,
    SignalsAccount,
    ActivationCode,
    FreeTrial
  }

  public static class LicenseSystem
  {
    public static readonly boost.signals2.signal Changed = new boost.signals2.signal();
    private static LicensingChoice choice;

    static LicenseSystem()
    {
      ModuleLoadSupport.ModuleUninitializer._ModuleUninitializer.AddHandler(new EventHandler(ReleaseNativeState));
    }

    public static LicensingChoice Choice
    {
      get { return choice; }
      set
      {
        choice = value;
        Changed.Invoke();
      }
    }

    private static void ReleaseNativeState(object sender, EventArgs e)
    {
      Changed.disconnect_all_slots();
    }
  }
}
