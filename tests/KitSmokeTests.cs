using UnityEngine;
using Xunit;

public class KitSmokeTests : GameTest
{
    [Fact]
    public void SplashReachesSelectMode()
    {
        Kit.Open("Splash", () => SplashScene.Build());
        bool ok = Kit.RunTo("SelectMode", 30);
        System.Console.WriteLine(string.Join("\n", Engine.LogLines) + "\nEXC:" + string.Join("\n", Engine.Exceptions.ConvertAll(e => e.ToString())) + "\nSCENE:" + Kit.Scene);
        Assert.True(ok);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MessageDialogAnswers()
    {
        Kit.Open("HQ");
        bool got = false;
        MessageDialog.show("x", r => got = r);
        Engine.Run(0.5f);
        Kit.Answer();
        Assert.True(got);
        Assert.Empty(Engine.Exceptions);
    }
}
