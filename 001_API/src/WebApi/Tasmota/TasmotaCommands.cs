/*
 * Switches a Tasmota power device on or off by sending a GET command to the IP stored in the given
 * Power.
 */
using Model;
using RestSharp;

namespace LocalBackend.Tasmota;

public class TasmotaCommands
{
    private readonly Power _power;
    public TasmotaCommands(Power power)
    {
        _power = power;
    }

    public async Task<bool> SwitchOn()
    {
        return await SendSwitchAsync("On");
    }

    public async Task<bool> SwitchOff()
    {
        return await SendSwitchAsync("Off");
    }

    private async Task<bool> SendSwitchAsync(string state)
    {
        using var client = new RestClient($"http://{_power.IP}");
        var request = new RestRequest($"cm?cmnd=Power%20{state}", Method.Get);
        try
        {
            await client.GetAsync(request);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
