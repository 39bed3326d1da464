/*
 * Static helpers for token handling. EncryptJwtToken and DecryptJwtToken are inverse AES
 * operations over a fixed key, with the random IV stored in front of the ciphertext and the whole
 * encoded as Base64. GetPayloadFromJwt, GetExpiryDateTime and IsTokenExpired chain together: they
 * decode the middle JWT segment, read its exp claim and compare it with the current UTC time.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace LocalBackend.Data;

public static class UserData
{
    static readonly string temp = "REPLACE_WITH_32_BYTE_SECRET_KEY!";

    // Methode zum Verschlüsseln des JWT-Tokens
    public static string EncryptJwtToken(string token)
    {
        using (Aes aesAlg = Aes.Create())
        {
            // The key is the UTF-8 bytes of the constant, so its byte length must be a valid AES
            // key size (16, 24 or 32 bytes) or this assignment throws.
            aesAlg.Key = Encoding.UTF8.GetBytes(temp);
            aesAlg.GenerateIV(); // Initialisierungsvektor generieren

            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(token);
                    }
                }

                // This is read only after the CryptoStream is disposed, which writes the final
                // padded block, and ToArray still works on the closed MemoryStream. For example, a
                // 20-byte token gives 32 ciphertext bytes plus the 16-byte IV, 48 bytes in all.
                var iv = aesAlg.IV;
                var encryptedData = msEncrypt.ToArray();

                var result = new byte[iv.Length + encryptedData.Length];
                Buffer.BlockCopy(iv, 0, result, 0, iv.Length); //IV am Anfang anhängen
                Buffer.BlockCopy(encryptedData, 0, result, iv.Length, encryptedData.Length);

                return Convert.ToBase64String(result);
            }
        }
    }
    public static string DecryptJwtToken(string encryptedToken)
    {
        byte[] allData = Convert.FromBase64String(encryptedToken);

        using (Aes aesAlg = Aes.Create())
        {
            // AES blocks are 128 bits, so the first 16 bytes are the IV. Input shorter than that
            // gives a negative length, and the allocation throws.
            byte[] iv = new byte[aesAlg.BlockSize / 8];
            byte[] encryptedData = new byte[allData.Length - iv.Length];

            // IV und Daten trennen
            Buffer.BlockCopy(allData, 0, iv, 0, iv.Length);
            Buffer.BlockCopy(allData, iv.Length, encryptedData, 0, encryptedData.Length);

            aesAlg.Key = Encoding.UTF8.GetBytes(temp);

            aesAlg.IV = iv;

            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msDecrypt = new MemoryStream(encryptedData))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        return srDecrypt.ReadToEnd();
                    }
                }
            }
        }
    }

    public static async Task<bool> CheckToken(string token)
    {
        using (HttpClient client = new HttpClient())
        {
            HttpResponseMessage response = await client.GetAsync("https://licensing.example/api/esPVersions/token/" + token);
            // Any non-success status throws HttpRequestException, so true is returned only after a
            // successful response.
            response.EnsureSuccessStatusCode();

            string json = await response.Content.ReadAsStringAsync();

            var data = json;

            string encryptedToken = UserData.EncryptJwtToken(data);
            return true;
        }
    }

    public static string GetPayloadFromJwt(string token)
    {
        string[] parts = token.Split('.');

        if (parts.Length != 3)
        {
            return null; //Token ungueltig
        }

        string payload = parts[1];

        byte[] jsonBytes = ParseBase64WithoutPadding(payload);

        return Encoding.UTF8.GetString(jsonBytes);
    }
    public static byte[] ParseBase64WithoutPadding(string base64)
    {
        // A Base64 length must be a multiple of 4: a 10-character segment gets "==" to reach 12,
        // and an 11-character one gets "=". A remainder of 1 is left as is, and decoding then
        // throws.
        switch (base64.Length % 4)
        {
            case 2: base64 += "=="; break;
            case 3: base64 += "="; break;
        }
        return Convert.FromBase64String(base64);
    }

    public static DateTime GetExpiryDateTime(string payloadJson)
    {
        //JSON deserialisieren
        var payloadObj = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(payloadJson);

        //Pruefen ob exp vorhanden
        if (payloadObj.ContainsKey("exp"))
        {
            long expUnixTime = payloadObj["exp"].GetInt64();
            // exp counts seconds since the Unix epoch, and the resulting DateTime holds UTC time,
            // which matches the UtcNow comparison in IsTokenExpired.
            return DateTimeOffset.FromUnixTimeSeconds(expUnixTime).DateTime;
        }

        throw new Exception("Kein Ablaufdatum gefunden.");
    }

    public static bool IsTokenExpired(DateTime expiryDateTime)
    {
        return DateTime.UtcNow > expiryDateTime;
    }
}
