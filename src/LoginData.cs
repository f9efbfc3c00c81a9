/// <summary>
/// Credentials saved in login.gd, read back by GameSparksManager.loadLoginData.
/// </summary>
[System.Serializable]
public class LoginData
{
    public string username;
    public string password;
}
