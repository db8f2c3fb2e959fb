// how a purchase or an account was paid for
public enum RegisterMethod
{
    regcode,
    google,
    ios,
    PayPal,
    PlayStore
}
