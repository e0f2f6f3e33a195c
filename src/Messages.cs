/*
 * Plain payloads serialized with Json.NET for the register and code-unlock requests; the field
 * names become the JSON keys exactly as written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.UI;

public class RegisterMessage
{
    public string FirstName;
    public string LastName;
    public string Email;
    public string Club;
    public string Gender;
    public int Age;
    public bool Offers;
}

public class CodeMessage
{
    public int userid;
    public string code;
}
