/*
 * One shared instance of T, made the first time Instance is read. GameManager and the services
 * (ads, purchases, notifications, bundles) derive from it.
 */
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = new T();
            return _instance;
        }
    }
}
