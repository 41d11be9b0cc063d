/*
 * Enumerations of app-wide state: which app variant runs, login outcomes, the version-check
 * result, access method and sort order.
 */
namespace DorteTec.Enums
{
    public enum AppVersion
    {
        Cliente = 0,
        /// <summary>
        /// User and Ristoratore are aliases with the same values as Cliente and Manager. Parsing
        /// either name therefore yields the same member, e.g. "User" compares equal to Cliente.
        /// </summary>
        User = Cliente,
        Manager = 1,
        Ristoratore = Manager,
        Admin = 2,
        PE_COMMERCIALE = 3
    }

    public enum AppType { Standard, Team }

    public enum GoogleLoginStatus { Undefined, Success, Failure, Created }

    public enum AppleLoginStatus { Undefined, Created, NoMail }

    public enum AppVersionCheckResult { Ok, Outdated, NetworkError }

    public enum AccessMethod { Undefined, Base, Google, Apple }

    public enum OrderBy { ScontoMigliore, Distanza }
}
