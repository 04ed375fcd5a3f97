/*
 * Holds one User asset, treats it as authenticated whenever its auth token is non-null, and joins
 * the first and last names for display.
 */
using UnityEngine;

public class DefaultUser : ScriptableObject
{
    public EvsaVan.User user;


    public bool IsAuthenticated
    {
        get
        {
            if (user.authToken != null)
            {
                return true;
            }
            return false;
        }
    }

    // ==========
    public string GetDisplayName()
    {
        return user.nameFirst + " " + user.nameLast;
    }

}
