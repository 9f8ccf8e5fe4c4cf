namespace Peldatro.Net { public struct MacAddress { public MacAddress(byte[] b){} public static bool IsValid(byte[] b)=>true; public string ToString(string f)=>""; } }
