using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Signs in the local user through Unity's Social API and passes the success flag to the caller's
/// callback. Start and showUI are empty.
/// </summary>
public class TempLoginScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Login(UnityAction<bool> CompleteMethod)
    {
        Social.localUser.Authenticate((bool success) => {
            CompleteMethod.Invoke(success);
            
        });
    }

    public void showUI()
    {
        
    }


}
