using UnityEngine;

/// <summary>
/// A tag sctipt that used for searching save points within the scene
/// </summary>
public class SearchSavePointTag : MonoBehaviour
{
    
}
