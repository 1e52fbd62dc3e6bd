using UnityEngine;

public class SetParentToMainObject : MonoBehaviour
{
    
    #region Variables
        
    private Transform _originalParent;
    
    #endregion

    #region Functions
    
    /// <summary>
    /// Only the first enable records the parent, so re-enabling while under GameManager keeps the
    /// original.
    /// </summary>
    private void OnEnable() 
    {   
        // Stores the original parent transform the first time the game object is enabled
        if (_originalParent == null)
        {
            _originalParent = this.transform.parent;
        }
    }

    // Changes the parent of the game object to the main game object (GameManager)
    public void ParentToMainObject()
    {
        this.transform.SetParent(GameManager.Instance.transform);
    }

    
    // Changes the parent of the game object back to its original parent
    public void ParentToOriginal() 
    {
        //Check if a gameobject with the same name exists on the original parent
        Transform checkObject = _originalParent.Find(this.transform.name);

        //if it exists, destroy it before parenting it back
        if(checkObject != null)
        {
            // A same-named child on the original parent is destroyed so this object does not
            // return beside a duplicate. Destroy completes at the end of the frame.
            Destroy(checkObject.gameObject);
        }
        
        this.transform.SetParent(_originalParent);
    }

    #endregion
}
