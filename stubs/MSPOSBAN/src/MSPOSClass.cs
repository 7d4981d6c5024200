// Stand-in for MSPOSBAN (card-terminal library; not served here): one simulated terminal; a purchase is answered from its input.
using System.Text.Json;

namespace MSPOSBAN;

public class MSPOSClass
{
    private const int DevicesFound = 1;
    private int searched = -1;
    private int selected;
    private bool baudSet;

    // Number of terminals found.
    public int POS_Search_Devices() => searched = DevicesFound;

    // 0 when the 1-based index names a terminal found by the last search, otherwise -1.
    public int POS_Select_Device(int index)
    {
        selected = searched > 0 && index >= 1 && index <= searched ? index : 0;
        return selected > 0 ? 0 : -1;
    }

    public int Set_Baud(int baud1, int baud2, int baud3)
    {
        baudSet = baud1 > 0 && baud2 > 0 && baud3 > 0;
        return baudSet ? 0 : -1;
    }

    // Returns JSON: ResponseCode ("00" approved), Description, Amount, RequestId, Port, Device.
    public string Pasargad_Buy(int transactionType, int flag1, int flag2, int flag3, int requestId, int amount,
        string info1, string info2, string info3, string info4, string info5, sbyte comPort)
    {
        var (code, description) = selected == 0 ? ("91", "no terminal selected")
            : !baudSet ? ("92", "baud rate not set")
            : comPort <= 0 ? ("93", "invalid port")
            : amount <= 0 ? ("13", "invalid amount")
            : ("00", "approved");
        return JsonSerializer.Serialize(new
        {
            ResponseCode = code,
            Description = description,
            Amount = amount,
            RequestId = requestId,
            Port = comPort,
            Device = selected
        });
    }
}
