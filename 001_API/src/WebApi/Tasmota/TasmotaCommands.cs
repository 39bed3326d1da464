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
        var result = await SendSwitchAsync("On");
        return result;
    }

    public async Task<bool> SwitchOff()
    {
        var result = await SendSwitchAsync("Off");
        return result;
    }

    private async Task<bool> SendSwitchAsync(string state)
    {
        using var client = new RestClient($"http://{_power.IP}");
        var request = new RestRequest($"cm?cmnd=Power%20{state}", Method.Get);
        try
        {
            var response = await client.GetAsync(request);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
