/*
 * Symmetrically encrypts and decrypts strings with TripleDES, producing and accepting Base64 text.
 * Both methods build the key the same way from pass: either the MD5 hash of its UTF-8 bytes or
 * those bytes directly. Both also use ECB mode and PKCS7 padding, so Decrypt only recovers text
 * that Encrypt produced with the same pass and the same useHashing flag.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace FenveRex.NetworkLicense.Classes
{
   public class MD5CryptoManager
    {
        //	Encrypt a String 
        public static string Encrypt(string toEncrypt, bool useHashing,string pass)
        {
            byte[] keyArray;
            // The plaintext is taken as UTF-8 bytes, and Decrypt turns its result back with UTF-8,
            // so any string round-trips.
            byte[] _toEncryptArray = System.Text.UTF8Encoding.UTF8.GetBytes(toEncrypt);

            //If hashing use get hashcode regards to your key
            if (useHashing)
            {
                MD5CryptoServiceProvider v_MD5 = new MD5CryptoServiceProvider();
                // MD5 always yields 16 bytes, a length TripleDES accepts as a key, so any pass
                // length works when hashing is on.
                keyArray = v_MD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pass));
                //Always release the resources and flush data of the Cryptographic service provide
                v_MD5.Clear();
            }
            else
                keyArray = System.Text.UTF8Encoding.UTF8.GetBytes(pass);
            // Set the secret key for the tripleDES algorithm
            TripleDESCryptoServiceProvider v_TripleDES = new TripleDESCryptoServiceProvider();
            // Without hashing, the raw UTF-8 bytes of pass become the key, so pass must encode to
            // a legal TripleDES key length of 16 or 24 bytes or this setter throws.
            v_TripleDES.Key = keyArray;
            v_TripleDES.Mode = CipherMode.ECB;
            // padding mode( if any extra byte added)
            v_TripleDES.Padding = PaddingMode.PKCS7;
            // Create CryptoTransform a) Encryptor
            ICryptoTransform v_Encryptor = v_TripleDES.CreateEncryptor();
            // Finish the crypto operation and write the resulting byte into resulting array ( Buffer array )
            byte[] v_Result = v_Encryptor.TransformFinalBlock(_toEncryptArray, 0, _toEncryptArray.Length);
            v_TripleDES.Clear();
            // PKCS7 pads the output to whole 8-byte blocks, so a 5-byte input yields 8 cipher
            // bytes and 12 Base64 characters, while an 8-byte input yields 16.
            return Convert.ToBase64String(v_Result, 0, v_Result.Length);
        }

        //	DeCrypt a String
        public static string Decrypt(string cipherString, bool useHashing, string pass)
        {
            byte[] keyArray;
            // Input that is not valid Base64 makes FromBase64String throw before any key work;
            // nothing here is caught, so that exception and any failure in TransformFinalBlock
            // reach the caller.
            byte[] v_TototoEcryptArray = Convert.FromBase64String(cipherString);

            //if hashing was used get the hash code with regards to your key
            if (useHashing)
            {
                MD5CryptoServiceProvider v_MD5 = new MD5CryptoServiceProvider();
                keyArray = v_MD5.ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(pass));
                v_MD5.Clear();
            }
            else
                keyArray = System.Text.UTF8Encoding.UTF8.GetBytes(pass);

            //set the secret key for the tripleDES algorithm
            TripleDESCryptoServiceProvider v_TripleDES = new TripleDESCryptoServiceProvider();
            // Key, mode and padding must match Encrypt exactly for the original bytes to come
            // back.
            v_TripleDES.Key = keyArray;
            v_TripleDES.Mode = CipherMode.ECB;
            //padding mode(if any extra byte added)

            v_TripleDES.Padding = PaddingMode.PKCS7;

            // Create a) DeEncryptor

            ICryptoTransform v_Decryptor = v_TripleDES.CreateDecryptor();
            // Finish the crypto operation and write the resulting byte into resulting array (Buffer array)

            byte[] v_Result = v_Decryptor.TransformFinalBlock(v_TototoEcryptArray, 0, v_TototoEcryptArray.Length);
            v_TripleDES.Clear();
            return System.Text.UTF8Encoding.UTF8.GetString(v_Result);
        }
    }
}
