/*
 * Exposes the localized strings of the Sbrf payment integration as read-only static properties.
 * Each property fetches its text by key from one shared Localizer built over an embedded .resx
 * resource. No property keeps its own copy, so every read goes back to the localizer and callers
 * get whatever it returns at that moment. SbrfDriverHelper uses these texts as messages keyed by
 * terminal result codes and as the installation error.
 */
using System.Reflection;
using Brarovo.Framework.Localization;

namespace Brarovo.Front.Localization.Resources{
  /// <summary>
  /// The Localizer field below is the only shared state. Adding a string means adding a .resx entry
  /// plus a property whose key matches that entry exactly.
  /// </summary>
  public static class SbrfLocalResources{

  /// <summary>
  /// Built once, during type initialization, from the executing assembly. Resource lookup uses the
  /// base name passed here, and it sits under a different namespace than this class, so moving or
  /// renaming the class does not change where strings are found. If Create throws, the type fails
  /// to initialize, and every property read after that raises TypeInitializationException.
  /// </summary>
  private static readonly Localizer Localizer = Localizer.Create("SbrfLocalResources.resx",
    "Brarovo.CashServer.PaymentSystem.Sbrf.Resources.SbrfLocalResources", 
    Assembly.GetExecutingAssembly());

  /// <summary>
  /// The key passed on each getter line must equal the .resx entry name. A typo there compiles fine
  /// and only shows up when the string is read. Any placeholders in texts whose names end in Format
  /// are filled by the caller, not here.
  /// </summary>
  public static string CannotPayUsingSbrfFormat{
    get { return Localizer.GetStringFromResources("CannotPayUsingSbrfFormat"); }
  }

  public static string OperationsPanel
  {
          get { return Localizer.GetStringFromResources("OperationsPanel"); }
  }

  public static string PluginsButton
  {
      get { return Localizer.GetStringFromResources("PluginsButton"); }
  }

  public static string VerifyButton
  {
      get { return Localizer.GetStringFromResources("VerifyButton"); }
  }

  public static string ReportButton
  {
      get { return Localizer.GetStringFromResources("ReportButton"); }
  }

  public static string Successful
  {
      get { return Localizer.GetStringFromResources("Successful"); }
  }

  public static string FailCheck
  {
      get { return Localizer.GetStringFromResources("FailCheck"); }
  }

    /// <summary>
    /// The key is spelled exactly as the property, UnkhownError. SbrfDriverHelper.GetErrorText
    /// returns this text for any nonzero code that neither falls in its two ranges nor appears in
    /// its Errors table, for example 4335.
    /// </summary>
    public static string UnkhownError
    {
        get { return Localizer.GetStringFromResources("UnkhownError"); }
    }

    /// <summary>
    /// This is returned by GetInitErrors when the terminal server object could not be created, and
    /// it becomes the BrarovoException message for every payment operation.
    /// </summary>
    public static string SbrfInstallationError
    {
        // Unlike the Errors texts, this one is read fresh on each failing GetInitErrors call,
        // because the helper calls the property rather than storing the string.
        get { return Localizer.GetStringFromResources("SbrfInstallationError"); }
    }

    public static string VerifyReport
    {
        get { return Localizer.GetStringFromResources("VerifyReport"); }
    }

    public static string ReportCategory
    {
        get { return Localizer.GetStringFromResources("ReportCategory"); }
    }

    public static string ErrorOnCancelFormat
    {
        get { return Localizer.GetStringFromResources("ErrorOnCancelFormat"); }
    }

    public static string ErrorOnPrintSlipFormat
    {
        get { return Localizer.GetStringFromResources("ErrorOnPrintSlipFormat"); }
    }

    public static string SuspendPrintError
    {
        get { return Localizer.GetStringFromResources("SuspendPrintError"); }
    }

    public static string ResumePrintError
    {
        get { return Localizer.GetStringFromResources("ResumePrintError"); }
    }

    /// <summary>
    /// The numbers after Err_Text_ list the terminal result codes that SbrfDriverHelper maps to
    /// that text. The helper copies these strings into its static Errors table once, so later
    /// changes in what the localizer returns do not reach that table.
    /// </summary>
    public static string Err_Text_12
    {
        get { return Localizer.GetStringFromResources("Err_Text_12"); }
    }

    public static string Err_Text_99
    {
        get { return Localizer.GetStringFromResources("Err_Text_99"); }
    }

    /// <summary>
    /// Codes 361, 362, 363 and 364 each have their own Errors entry, and all four point at this
    /// same text.
    /// </summary>
    public static string Err_Text_361_362_363_364
    {
        get { return Localizer.GetStringFromResources("Err_Text_361_362_363_364"); }
    }

    public static string Err_Text_403
    {
        get { return Localizer.GetStringFromResources("Err_Text_403"); }
    }

    public static string Err_Text_405
    {
        get { return Localizer.GetStringFromResources("Err_Text_405"); }
    }

    /// <summary>
    /// Two numbers in a name do not mean a range. Only 444 and 507 are mapped here, so a code such
    /// as 450 falls through to UnkhownError.
    /// </summary>
    public static string Err_Text_444_507
    {
        get { return Localizer.GetStringFromResources("Err_Text_444_507"); }
    }

    public static string Err_Text_518
    {
        get { return Localizer.GetStringFromResources("Err_Text_518"); }
    }

    public static string Err_Text_521
    {
        get { return Localizer.GetStringFromResources("Err_Text_521"); }
    }

    public static string Err_Text_572
    {
        get { return Localizer.GetStringFromResources("Err_Text_572"); }
    }

    /// <summary>
    /// Only 574 and 579 are mapped. Codes 575 through 578 have no entry and get UnkhownError.
    /// </summary>
    public static string Err_Text_574_579
    {
        get { return Localizer.GetStringFromResources("Err_Text_574_579"); }
    }

    public static string Err_Text_584_585
    {
        get { return Localizer.GetStringFromResources("Err_Text_584_585"); }
    }

    public static string Err_Text_705_706_707
    {
        get { return Localizer.GetStringFromResources("Err_Text_705_706_707"); }
    }

    public static string Err_Text_708_709
    {
        get { return Localizer.GetStringFromResources("Err_Text_708_709"); }
    }

    public static string Err_Text_2000
    {
        get { return Localizer.GetStringFromResources("Err_Text_2000"); }
    }

    public static string Err_Text_2002
    {
        get { return Localizer.GetStringFromResources("Err_Text_2002"); }
    }

    public static string Err_Text_2004_2005_2006_2007_2405_2406_2407
    {
        get { return Localizer.GetStringFromResources("Err_Text_2004_2005_2006_2007_2405_2406_2407"); }
    }

    public static string Err_Text_3001
    {
        get { return Localizer.GetStringFromResources("Err_Text_3001"); }
    }

    public static string Err_Text_3002
    {
        get { return Localizer.GetStringFromResources("Err_Text_3002"); }
    }

    public static string Err_Text_3019_3020_3021
    {
        get { return Localizer.GetStringFromResources("Err_Text_3019_3020_3021"); }
    }

    /// <summary>
    /// Only 4100 and 4119 are mapped here. Codes between them such as 4101 or 4108 have their own
    /// entries, and ones like 4105 get UnkhownError.
    /// </summary>
    public static string Err_Text_4100_4119
    {
        get { return Localizer.GetStringFromResources("Err_Text_4100_4119"); }
    }

    public static string Err_Text_4101_4102
    {
        get { return Localizer.GetStringFromResources("Err_Text_4101_4102"); }
    }

    public static string Err_Text_4103_4104
    {
        get { return Localizer.GetStringFromResources("Err_Text_4103_4104"); }
    }

    public static string Err_Text_4108
    {
        get { return Localizer.GetStringFromResources("Err_Text_4108"); }
    }

    public static string Err_Text_4110_4111_4112
    {
        get { return Localizer.GetStringFromResources("Err_Text_4110_4111_4112"); }
    }

    public static string Err_Text_4113_4114
    {
        get { return Localizer.GetStringFromResources("Err_Text_4113_4114"); }
    }

    public static string Err_Text_4115
    {
        get { return Localizer.GetStringFromResources("Err_Text_4115"); }
    }

    public static string Err_Text_4116
    {
        get { return Localizer.GetStringFromResources("Err_Text_4116"); }
    }

    public static string Err_Text_4117
    {
        get { return Localizer.GetStringFromResources("Err_Text_4117"); }
    }

    public static string Err_Text_4120
    {
        get { return Localizer.GetStringFromResources("Err_Text_4120"); }
    }

    public static string Err_Text_4125
    {
        get { return Localizer.GetStringFromResources("Err_Text_4125"); }
    }

    public static string Err_Text_4128
    {
        get { return Localizer.GetStringFromResources("Err_Text_4128"); }
    }

    public static string Err_Text_4130
    {
        get { return Localizer.GetStringFromResources("Err_Text_4130"); }
    }

    public static string Err_Text_4131
    {
        get { return Localizer.GetStringFromResources("Err_Text_4131"); }
    }

    public static string Err_Text_4132
    {
        get { return Localizer.GetStringFromResources("Err_Text_4132"); }
    }

    public static string Err_Text_4134
    {
        get { return Localizer.GetStringFromResources("Err_Text_4134"); }
    }

    public static string Err_Text_4300_4301_4302_4303_4305_4306_4308
    {
        get { return Localizer.GetStringFromResources("Err_Text_4300_4301_4302_4303_4305_4306_4308"); }
    }

    public static string Err_Text_4401
    {
        get { return Localizer.GetStringFromResources("Err_Text_4401"); }
    }

    public static string Err_Text_4404_4407
    {
        get { return Localizer.GetStringFromResources("Err_Text_4404_4407"); }
    }

    public static string Err_Text_4419
    {
        get { return Localizer.GetStringFromResources("Err_Text_4419"); }
    }

    public static string Err_Text_4441_4443
    {
        get { return Localizer.GetStringFromResources("Err_Text_4441_4443"); }
    }

    public static string Err_Text_4451
    {
        get { return Localizer.GetStringFromResources("Err_Text_4451"); }
    }

    public static string Err_Text_4454
    {
        get { return Localizer.GetStringFromResources("Err_Text_4454"); }
    }

    public static string Err_Text_4455
    {
        get { return Localizer.GetStringFromResources("Err_Text_4455"); }
    }

    public static string Err_Text_4457
    {
        get { return Localizer.GetStringFromResources("Err_Text_4457"); }
    }

    public static string Err_Text_4458
    {
        get { return Localizer.GetStringFromResources("Err_Text_4458"); }
    }

    public static string Err_Text_4468
    {
        get { return Localizer.GetStringFromResources("Err_Text_4468"); }
    }

    public static string Err_Text_4475
    {
        get { return Localizer.GetStringFromResources("Err_Text_4475"); }
    }

    public static string Err_Text_4496
    {
        get { return Localizer.GetStringFromResources("Err_Text_4496"); }
    }

    public static string Err_Text_4497
    {
        get { return Localizer.GetStringFromResources("Err_Text_4497"); }
    }

    public static string Err_Text_4498
    {
        get { return Localizer.GetStringFromResources("Err_Text_4498"); }
    }

    /// <summary>
    /// Unlike the pairs above, this name is a true inclusive range. GetErrorText picks it for any
    /// code from 5000 to 5056 before consulting the table, so 5030 gets this text and 5057 does
    /// not.
    /// </summary>
    public static string Err_Text_5000_5056
    {
        get { return Localizer.GetStringFromResources("Err_Text_5000_5056"); }
    }

    /// <summary>
    /// Also an inclusive range check, 5100 to 5108. Code 5109 misses it and is found in the table
    /// instead.
    /// </summary>
    public static string Err_Text_5100_5108
    {
        get { return Localizer.GetStringFromResources("Err_Text_5100_5108"); }
    }

    public static string Err_Text_5109
    {
        get { return Localizer.GetStringFromResources("Err_Text_5109"); }
    }

    public static string Err_Text_5110
    {
        get { return Localizer.GetStringFromResources("Err_Text_5110"); }
    }

    public static string Err_Text_5111
    {
        get { return Localizer.GetStringFromResources("Err_Text_5111"); }
    }

    /// <summary>
    /// Only 5116 and 5120 are table entries, so 5117 to 5119 end up as UnkhownError.
    /// </summary>
    public static string Err_Text_5116_5120
    {
        get { return Localizer.GetStringFromResources("Err_Text_5116_5120"); }
    }

    public static string Err_Text_5133
    {
        get { return Localizer.GetStringFromResources("Err_Text_5133"); }
    }

    public static string PrintMenu
    {
        get { return Localizer.GetStringFromResources("PrintMenu"); }
    }

    public static string ReprintSlipButton
    {
        get { return Localizer.GetStringFromResources("ReprintSlipButton"); }
    }

    public static string ReprintSlipProcess
    {
        get { return Localizer.GetStringFromResources("ReprintSlipProcess"); }
    }

    public static string ErrorSumFormat
    {
        get { return Localizer.GetStringFromResources("ErrorSumFormat"); }
    }
  }
}
