// Stand-in for Firebase Authentication's REST API (identitytoolkit accounts:*, securetoken token) and the emulator's e-mail action links.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Firebase.Server
{
    public sealed partial class FirebaseServer
    {
        const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        class Account
        {
            public string Email, Provider, Salt, PasswordHash, Secret;
            public bool EmailVerified;
        }

        class OobCode
        {
            public string Uid, Mode;
        }

        static Failure AuthError(string message) => ApiError(400, message);
        static string RandomId(int length) => RandomNumberGenerator.GetString(IdChars, length);

        /// <summary>POST /identitytoolkit.googleapis.com/v1/accounts:{operation} with a JSON body.</summary>
        Reply Auth(string operation, JObject body)
        {
            lock (gate)
            {
                switch (operation)
                {
                    case "signUp":
                    {
                        // Email is required here, so a signUp with no email and no password fails
                        // with MISSING_EMAIL, unlike Firebase Authentication, which makes an
                        // anonymous account for such a request.
                        string email = Email(body), password = (string)body["password"];
                        if (string.IsNullOrEmpty(password)) throw AuthError("MISSING_PASSWORD");
                        if (password.Length < 6) throw AuthError("WEAK_PASSWORD : Password should be at least 6 characters");
                        if (FindAccount(email) != null) throw AuthError("EMAIL_EXISTS");
                        var account = new Account { Email = email, Provider = "password", Secret = RandomId(40) };
                        SetPassword(account, password);
                        string uid = RandomId(28);
                        state.Accounts[uid] = account;
                        Save();
                        return Json(200, SignedIn(uid, account));
                    }
                    case "signInWithPassword":
                    {
                        var (uid, account) = FindAccount(Email(body)) ?? throw AuthError("EMAIL_NOT_FOUND");
                        if (account.PasswordHash == null || account.PasswordHash != Hash(account.Salt, (string)body["password"] ?? "")) throw AuthError("INVALID_PASSWORD");
                        return Json(200, SignedIn(uid, account));
                    }
                    case "sendOobCode":
                    {
                        string type = (string)body["requestType"];
                        var (uid, account) = type == "VERIFY_EMAIL" ? Verify((string)body["idToken"])
                            : type == "PASSWORD_RESET" ? FindAccount(Email(body)) ?? throw AuthError("EMAIL_NOT_FOUND")
                            : throw AuthError("INVALID_REQ_TYPE");
                        SendLink(uid, account, type == "VERIFY_EMAIL" ? "verifyEmail" : "resetPassword");
                        return Json(200, new JObject { ["email"] = account.Email });
                    }
                    case "delete":
                    {
                        var (uid, _) = Verify((string)body["idToken"]);
                        state.Accounts.Remove(uid);
                        foreach (var code in state.OobCodes.Where(c => c.Value.Uid == uid).Select(c => c.Key).ToList()) state.OobCodes.Remove(code);
                        Save();
                        return Json(200, new JObject { ["kind"] = "identitytoolkit#DeleteAccountResponse" });
                    }
                    case "signInWithIdp":
                        return SignInWithGoogle(ParseQuery((string)body["postBody"] ?? ""));
                }
            }
            throw ApiError(404, "Unknown operation " + operation);
        }

        /// <summary>The Google sign-in: the id_token is Google's (an unsigned JWT whose email claim names the account); the account is made on first use.</summary>
        Reply SignInWithGoogle(Dictionary<string, string> post)
        {
            // requestUri is never read here, unlike Firebase Authentication, which rejects a
            // signInWithIdp request that lacks it.
            if (post.GetValueOrDefault("providerId") != "google.com") throw AuthError("INVALID_PROVIDER_ID");
            string token = post.GetValueOrDefault("id_token") ?? "";
            string email = (string)Claims(token)?["email"];
            if (email == null) throw AuthError("INVALID_IDP_RESPONSE");
            var found = FindAccount(email.Trim().ToLowerInvariant());
            var (uid, account) = found ?? (RandomId(28), new Account { Email = email.Trim().ToLowerInvariant(), Provider = "google.com", Secret = RandomId(40) });
            account.EmailVerified = true;
            state.Accounts[uid] = account;
            Save();
            var signedIn = SignedIn(uid, account);
            signedIn["providerId"] = "google.com";
            signedIn["isNewUser"] = found == null;
            return Json(200, signedIn);
        }

        /// <summary>POST /securetoken.googleapis.com/v1/token, form grant_type=refresh_token&amp;refresh_token=...: a new ID token.</summary>
        Reply Refresh(Dictionary<string, string> form)
        {
            if (form.GetValueOrDefault("grant_type") != "refresh_token") throw AuthError("INVALID_GRANT_TYPE");
            string token = form.GetValueOrDefault("refresh_token") ?? "";
            int dot = token.LastIndexOf('.');
            lock (gate)
            {
                if (dot < 0 || !state.Accounts.TryGetValue(token.Substring(0, dot), out var account) || account.Secret != token.Substring(dot + 1)) throw AuthError("INVALID_REFRESH_TOKEN");
                string uid = token.Substring(0, dot);
                return Json(200, new JObject { ["expires_in"] = "3600", ["token_type"] = "Bearer", ["refresh_token"] = token, ["id_token"] = IdToken(uid, account), ["user_id"] = uid });
            }
        }

        /// <summary>GET /emulator/action?oobCode=...: verifies the e-mail, or (with newPassword=...) sets the password.</summary>
        Reply Action(Dictionary<string, string> query)
        {
            lock (gate)
            {
                if (!state.OobCodes.TryGetValue(query.GetValueOrDefault("oobCode") ?? "", out var oob) || !state.Accounts.TryGetValue(oob.Uid, out var account))
                    return Text(400, "INVALID_OOB_CODE: the link is invalid or was already used.");
                if (oob.Mode == "verifyEmail") account.EmailVerified = true;
                else if (query.GetValueOrDefault("newPassword") is string password && password.Length >= 6)
                {
                    SetPassword(account, password);
                    account.Secret = RandomId(40);
                }
                else return Text(400, "Add &newPassword=... (at least 6 characters) to the link to set the new password.");
                state.OobCodes.Remove(query["oobCode"]);
                Save();
                return Text(200, oob.Mode == "verifyEmail" ? $"The e-mail address {account.Email} is verified." : $"The password of {account.Email} is changed.");
            }
        }

        void SendLink(string uid, Account account, string mode)
        {
            string code = RandomId(30);
            state.OobCodes[code] = new OobCode { Uid = uid, Mode = mode };
            Save();
            string link = $"{Url}emulator/action?mode={mode}&lang=en&oobCode={code}&apiKey=fake-api-key";
            log.WriteLine(mode == "verifyEmail"
                ? $"To verify the email address {account.Email}, follow this link: {link}"
                : $"To reset the password for {account.Email}, follow this link with the new password added at its end: {link}&newPassword=");
        }

        static string Email(JObject body)
        {
            string email = ((string)body["email"])?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(email)) throw AuthError("MISSING_EMAIL");
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw AuthError("INVALID_EMAIL");
            return email;
        }

        (string Uid, Account Account)? FindAccount(string email)
            => state.Accounts.Where(a => a.Value.Email == email).Select(a => ((string, Account)?)(a.Key, a.Value)).FirstOrDefault();

        /// <summary>The account an ID token names, if it exists and the token has not expired.</summary>
        (string Uid, Account Account) Verify(string idToken)
        {
            var claims = Claims(idToken);
            string uid = (string)claims?["user_id"];
            if (uid == null) throw AuthError("INVALID_ID_TOKEN");
            if (!state.Accounts.TryGetValue(uid, out var account)) throw AuthError("USER_NOT_FOUND");
            if ((long)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) throw AuthError("TOKEN_EXPIRED");
            return (uid, account);
        }

        JObject SignedIn(string uid, Account account) => new JObject
        {
            ["localId"] = uid, ["email"] = account.Email, ["emailVerified"] = account.EmailVerified, ["registered"] = true,
            ["idToken"] = IdToken(uid, account), ["refreshToken"] = uid + "." + account.Secret, ["expiresIn"] = "3600",
        };

        /// <summary>An ID token as the Auth emulator issues them: an unsigned JWT (alg "none") valid for an hour.</summary>
        static string IdToken(string uid, Account account)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JObject
            {
                ["user_id"] = uid, ["sub"] = uid, ["email"] = account.Email, ["email_verified"] = account.EmailVerified,
                ["iat"] = now, ["exp"] = now + 3600, ["firebase"] = new JObject { ["sign_in_provider"] = account.Provider },
            };
            return Base64Url(new JObject { ["alg"] = "none", ["typ"] = "JWT" }) + "." + Base64Url(claims) + ".";
        }

        static string Base64Url(JObject json)
            => Convert.ToBase64String(Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>The claims of a JWT, or null if it is not one.</summary>
        static JObject Claims(string jwt)
        {
            try
            {
                string part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '='))));
            }
            catch (Exception) { return null; }
        }

        static void SetPassword(Account account, string password)
        {
            account.Salt = RandomId(16);
            account.PasswordHash = Hash(account.Salt, password);
        }

        static string Hash(string salt, string password) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));
    }
}
