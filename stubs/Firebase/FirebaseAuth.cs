// Stand-in for Firebase Authentication (Firebase.Auth): email accounts kept in persistentDataPath/firebase/accounts.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string DisplayName { get; set; } = string.Empty;
        public string UserId { get; set; }
    }

    public class FirebaseAuth
    {
        private class Account
        {
            public string password;
            public string userId;
        }

        public static FirebaseAuth DefaultInstance { get; private set; } = new FirebaseAuth();

        /// <summary>The file the accounts are kept in (tests may read or delete it).</summary>
        public static string AccountsPath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "firebase", "accounts.json"); }
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            Dictionary<string, Account> accounts = LoadAccounts();
            Account account;
            if (!accounts.TryGetValue(email, out account) || account.password != password)
            {
                return Task.FromException<FirebaseUser>(new Exception("There is no user record corresponding to this identifier."));
            }
            return Task.FromResult(new FirebaseUser { UserId = account.userId });
        }

        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            Dictionary<string, Account> accounts = LoadAccounts();
            // This stub does not check the email's form or the password's length, unlike Firebase,
            // which rejects a malformed email or a password shorter than six characters.
            if (accounts.ContainsKey(email))
            {
                return Task.FromException<FirebaseUser>(new Exception("The email address is already in use by another account."));
            }
            Account account = new Account { password = password, userId = Guid.NewGuid().ToString("N").Substring(0, 28) };
            accounts[email] = account;
            Directory.CreateDirectory(Path.GetDirectoryName(AccountsPath));
            File.WriteAllText(AccountsPath, JsonConvert.SerializeObject(accounts, Formatting.Indented));
            return Task.FromResult(new FirebaseUser { UserId = account.userId });
        }

        private static Dictionary<string, Account> LoadAccounts()
        {
            if (!File.Exists(AccountsPath))
            {
                return new Dictionary<string, Account>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(AccountsPath))
                ?? new Dictionary<string, Account>();
        }
    }
}
