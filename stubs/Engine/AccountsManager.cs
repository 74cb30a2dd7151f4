// Stand-in for the sign-in service: nobody signs in here, so nobody is an admin.
public static class AccountsManager
{
    public static bool IsAdmin() => false;
}
