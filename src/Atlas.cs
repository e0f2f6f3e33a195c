/*
 * Sprite lookup by name: Initialise hashes each sprite's lowercased name into a dictionary once,
 * and GetSprite hashes the query the same way, so lookups ignore case.
 */
using System.Collections.Generic;
using UnityEngine;

public class Atlas : MonoBehaviour
{
    public Sprite[] Sprites;

    private Dictionary<int, Sprite> sprites;

    public void Initialise()
    {
        // Only the first call builds the table; later calls return at once.
        if (sprites != null)
        {
            return;
        }

        sprites = new Dictionary<int, Sprite>();

        for (int i = 0; i < Sprites.Length; ++i)
        {
            var sprite = Sprites[i];
            int nameHash = sprite.name.ToHash();

            // Names that are equal after lowercasing collide, and the later sprite in the array
            // wins.
            sprites[nameHash] = sprite;
        }
    }

    public Sprite GetSprite(string name)
    {
        int nameHash = name.ToHash();

        return GetSprite(nameHash);
    }

    public Sprite GetSprite(int nameHash)
    {
        // Initialise must have run first, since the dictionary is null until then; an unknown hash
        // logs and returns null.
        if (!sprites.ContainsKey(nameHash))
        {
            Debug.Log("No sprite named: " + nameHash);
            return null;
        }

        return sprites[nameHash];
    }
}
