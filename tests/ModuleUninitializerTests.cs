/*
 * Checks that ModuleUninitializer runs nothing while its AppDomain lives, and runs its handlers
 * newest first when that domain unloads.
 */
using System;
using System.IO;
using ModuleLoadSupport;
using Xunit;

public class ModuleUninitializerTests
{
    [Fact]
    public void HandlersRunNewestFirstWhenTheirDomainUnloads()
    {
        string record = Path.GetTempFileName();
        AppDomain domain = AppDomain.CreateDomain("module", null, AppDomain.CurrentDomain.SetupInformation);
        // The callback runs in the new domain and cannot capture locals, so the record path
        // travels as domain data.
        domain.SetData("record", record);
        domain.DoCallBack(RegisterTwoHandlers);
        // GetTempFileName creates the file empty, so an empty read shows that no handler has run
        // yet.
        Assert.Empty(File.ReadAllLines(record));

        AppDomain.Unload(domain);

        Assert.Equal(new[] { "second", "first" }, File.ReadAllLines(record));
        File.Delete(record);
    }

    private static void RegisterTwoHandlers()
    {
        string record = (string)AppDomain.CurrentDomain.GetData("record");
        ModuleUninitializer._ModuleUninitializer.AddHandler((sender, e) => File.AppendAllText(record, "first\n"));
        ModuleUninitializer._ModuleUninitializer.AddHandler((sender, e) => File.AppendAllText(record, "second\n"));
    }
}
