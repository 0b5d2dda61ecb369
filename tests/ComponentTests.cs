using AutoRip;
using TormeraComponents;
using Xunit;

public class ComponentTests
{
    [Fact]
    public void AutoRipStartsAndRipsManually()
    {
        var host = new TormeraInterfaces();
        var component = AutoRipTormeraComponent.Instance();
        component.init(host);
        host.BussinessLogic.StartJob("s1", "manual");
        Assert.True(host.BussinessLogic["s1"].Running);
        component.close();
    }
}
