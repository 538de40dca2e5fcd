/*
 * Calls private static methods of EltarioApp in the Eltario.App assembly by reflection. The tests
 * check that IsEltario accepts only the https eltario.com origin, and that Main returns without
 * error when app.info names an address outside that origin.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

public class EltarioAppTests {
    static object Call(string name, params object[] args) =>
        Type.GetType("EltarioApp, Eltario.App", true).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

    [Fact]
    public void InAppBrowsingStaysOnEltario() {
        Assert.True((bool)Call("IsEltario", new Uri("https://eltario.com/shop?q=1")));
        // Each rejected address changes one part of the accepted origin: scheme, host, subdomain,
        // port or user info.
        foreach (var address in new[] { "http://eltario.com/", "https://example.com/", "https://www.eltario.com/", "https://eltario.com:8443/", "https://user@eltario.com/" })
            Assert.False((bool)Call("IsEltario", new Uri(address)), address);
    }

    [Fact]
    public void StartRefusesAnAddressOffEltario() {
        var info = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.info");
        var original = File.ReadAllText(info);
        File.WriteAllText(info, "Eltario\nhttp://eltario.com/\n");
        Exception error = null;
        var main = new Thread(() => { try { Call("Main"); } catch (Exception e) { error = e; } }) { IsBackground = true };
        main.SetApartmentState(ApartmentState.STA);
        try {
            main.Start();
            // A window would keep Main's STA thread alive past the 30-second Join. The thread is a
            // background thread so it cannot keep the test process running.
            Assert.True(main.Join(TimeSpan.FromSeconds(30)), "Main opened a window");
            Assert.Null(error);
        } finally { File.WriteAllText(info, original); }
    }
}
