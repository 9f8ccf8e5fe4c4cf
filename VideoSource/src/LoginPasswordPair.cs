/*
 * Holds a login and a password together as one value, both as plain settable strings.
 */
namespace VideoSource {
  using Peldatro.Core;

  public struct LoginPasswordPair {
    public string Password { get; set; }
    public string Login { get; set; }

    public LoginPasswordPair(string login, string password) : this() {
      this.Login = login;
      this.Password = password;
    }
  }
}
