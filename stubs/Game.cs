// Stand-in for the game (its Assembly-CSharp.dll): the character, the character editor and its
// card list, as far as HomeShot reaches them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A character's kind.
/// </summary>
public class Character
{
    public enum SEX
    {
        FEMALE,
        MALE
    }
}

/// <summary>
/// A character in the scene.
/// </summary>
public class Human : MonoBehaviour
{
    public Character.SEX sex;

    /// <summary>
    /// Saves the character's card: the texture's PNG, at path.
    /// </summary>
    public void Save(string path, Texture2D texture)
    {
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }
}

/// <summary>
/// The character editor.
/// </summary>
public class EditMode : MonoBehaviour
{
    private DataCustomEdit data = new DataCustomEdit();
}

/// <summary>
/// The editor's data, with its list of card files.
/// </summary>
public class DataCustomEdit
{
    private CardFileList caraList = new CardFileList();
}

/// <summary>
/// The editor's list of the character card files.
/// </summary>
public class CardFileList
{
    private string[] files = new string[0];

    /// <summary>
    /// Reloads the card files of UserData/Chara/female and UserData/Chara/male.
    /// </summary>
    public void Replacement(bool reload)
    {
        files = Directory.GetFiles("UserData/Chara/female", "*.png")
            .Concat(Directory.GetFiles("UserData/Chara/male", "*.png")).ToArray();
        Console.WriteLine("CardFileList: " + files.Length + " cards");
    }
}

/// <summary>
/// The game's card capture; HomeShot only looks it up.
/// </summary>
public class CardCapture : MonoBehaviour
{
}

namespace Illusion
{
    /// <summary>
    /// Placeholder: HomeShot imports this namespace but uses nothing of it.
    /// </summary>
    internal class Placeholder
    {
    }
}

namespace Illusion.Game
{
    /// <summary>
    /// Placeholder: HomeShot imports this namespace but uses nothing of it.
    /// </summary>
    internal class Placeholder
    {
    }
}
