/*
 * Fills the Image children of one sketch group with sprites whose prefix comes from each child's
 * name, written as "name-Prefix". GetChildSpriteRenderers must run first, because it refreshes the
 * cached childSpriteRenderers list that every other method reads. AssignSpritesToRenderers then
 * draws sprites one at a time. AssignUniqueSprites draws a batch from GetUniqueSpritesByPrefix and
 * may hide half of the images. Usage marks live in the shared PauseMenuSketchesData asset, so
 * assigners that draw in sequence get different sketches.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RandomSketchAssigner : MonoBehaviour
{
    [SerializeField] private PauseMenuSketchesData sketchesData;
    private List<Image> childSpriteRenderers = new List<Image>();

    /// <summary>
    /// Replaces the cache with the Image components GetComponentsInChildren returns, activates
    /// their objects and returns the count.
    /// </summary>
    public int GetChildSpriteRenderers()
    {
        childSpriteRenderers.Clear();
        GetComponentsInChildren<Image>(childSpriteRenderers);
        foreach (var childSpriteRenderer in childSpriteRenderers)
        {
            childSpriteRenderer.gameObject.SetActive(true);
        }
        
        return childSpriteRenderers.Count;
    }
    
    
    public void AssignUniqueSprites(int totalImages)
    {
        int numImagesToGenerate = childSpriteRenderers.Count;
        
        // Halving applies when fewer sketches are available than totalImages, the group has more
        // than one image, and this object is not "Sketches-Settings".
        bool shouldHalveImages = sketchesData.GetTotalSketches() < totalImages && numImagesToGenerate != 1 && !gameObject.name.Equals("Sketches-Settings");
        Dictionary<SketchPrefix, List<Sketch>> uniqueSpritesByPrefix =
            sketchesData.GetUniqueSpritesByPrefix(shouldHalveImages ? (numImagesToGenerate / 2) : numImagesToGenerate);
        if (shouldHalveImages) // Reduce the number of images if there are not enough to fill all boxes
        {
            // Integer division: with 5 images, indices 0 and 1 get sprites and indices 2 to 4 are
            // hidden.
            int halfNumImages = numImagesToGenerate / 2;
            for (int i = 0; i < halfNumImages; i++)
            {
                AssignSprite(childSpriteRenderers[i], uniqueSpritesByPrefix);
            }
            for (int i = halfNumImages; i < numImagesToGenerate; i++)
            {
                childSpriteRenderers[i].gameObject.SetActive(false);
            }
        }
        else
        {
            foreach (var spriteRenderer in childSpriteRenderers)
            {
                AssignSprite(spriteRenderer, uniqueSpritesByPrefix);
            }
        }
        
        
    }

    /// <summary>
    /// Reads the prefix from the text after the first '-', so "Sketch-B" gives B. Takes a random
    /// sketch from that prefix's list and removes it, so the next image in the same call gets a
    /// different one. An empty list leaves the current sprite in place, a suffix that fails to
    /// parse is skipped silently, and only names without '-' log a warning.
    /// </summary>
    private void AssignSprite(Image spriteRenderer, Dictionary<SketchPrefix, List<Sketch>> availableSpritesByPrefix)
    {
        string[] nameParts = spriteRenderer.gameObject.name.Split('-');
        if (nameParts.Length > 1)
        {
            if (System.Enum.TryParse(nameParts[1], out SketchPrefix prefix) &&
                availableSpritesByPrefix.ContainsKey(prefix))
            {
                List<Sketch> availableSpriteList = availableSpritesByPrefix[prefix];
                if (availableSpriteList.Count > 0)
                {
                    int randomIndex = Random.Range(0, availableSpriteList.Count);
                    spriteRenderer.sprite = availableSpriteList[randomIndex].sprite;

                    availableSpriteList.RemoveAt(randomIndex);
                }
            }
        }
        else
        {
            Debug.LogWarning("Unexpected game object name format: " + spriteRenderer.gameObject.name);
        }
    }
    

    /// <summary>
    /// Gives each renderer one sprite from GetSpriteByPrefix, in the order
    /// PrioritizeSpriteRenderers returns; a null result clears the image's sprite.
    /// </summary>
    public void AssignSpritesToRenderers()
    {
        foreach (var spriteRenderer in PrioritizeSpriteRenderers(childSpriteRenderers))
        {
            SketchPrefix prefixToMatch = GetPrefixFromRenderer(spriteRenderer);
            if (prefixToMatch != SketchPrefix.A ||
                prefixToMatch != SketchPrefix.B ||
                prefixToMatch != SketchPrefix.C)
            {
                Sprite spriteToAssign = sketchesData.GetSpriteByPrefix(prefixToMatch);
                spriteRenderer.sprite = spriteToAssign;
            }
        }
    }

    /// <summary>
    /// Orders renderers with A first, then B, then C. GetSpriteByPrefix marks sketches used and
    /// lets A and B fall back to C, so the C renderers draw from what remains. Renderers whose
    /// names lack a parseable suffix are left out and receive no sprite.
    /// </summary>
    private List<Image> PrioritizeSpriteRenderers(List<Image> spriteRenderers)
    {
        List<Image> prioritizedList = new List<Image>();
    
        List<Image> prefixB = new List<Image>();
        List<Image> prefixC = new List<Image>();
        List<Image> others = new List<Image>();

        foreach (var spriteRenderer in spriteRenderers)
        {
            string[] nameParts = spriteRenderer.gameObject.name.Split('-');
            if (nameParts.Length > 1)
            {
                if (System.Enum.TryParse(nameParts[1], out SketchPrefix prefix))
                {
                    switch (prefix)
                    {
                        case SketchPrefix.A:
                            prefixB.Add(spriteRenderer);
                            break;
                        case SketchPrefix.B:
                            prefixC.Add(spriteRenderer);
                            break;
                        case SketchPrefix.C:
                            others.Add(spriteRenderer);
                            break;
                    }
                }
            }
        }
        
        

        prioritizedList.AddRange(prefixB);
        prioritizedList.AddRange(prefixC);
        prioritizedList.AddRange(others);
    
        return prioritizedList;
    }

    /// <summary>
    /// Falls back to A with a warning when the name has no '-' or its suffix does not parse.
    /// </summary>
    private SketchPrefix GetPrefixFromRenderer(Image spriteRenderer)
    {
        string[] nameParts = spriteRenderer.gameObject.name.Split('-');
        if (nameParts.Length > 1 && System.Enum.TryParse(nameParts[1], out SketchPrefix prefix))
        {
            return prefix;
        }
        Debug.LogWarning("Unexpected game object name format: " + spriteRenderer.gameObject.name);
        return SketchPrefix.A;
    }
}
