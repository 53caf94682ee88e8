using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Blank placeholders for the art that the asset holders' inspector fields link in the editor.
/// </summary>
public static class BlankArt {

    /// <summary>
    /// Sets each null art field of the holder to a blank placeholder named after the field; the
    /// holder's own nested classes are created and filled the same way.
    /// </summary>
    public static void Fill(object holder) {
        foreach (FieldInfo field in holder.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            if (field.GetValue(holder) != null) continue;
            Type type = field.FieldType;
            object value = null;
            if (type == typeof(Sprite)) value = Sprite(field.Name);
            else if (type == typeof(Texture2D)) value = new Texture2D(1, 1) { name = field.Name };
            else if (type == typeof(Material)) value = new Material(Shader.Find("Sprites/Default")) { name = field.Name, mainTexture = new Texture2D(1, 1) };
            else if (type == typeof(Font)) value = new Font { name = field.Name };
            else if (type.DeclaringType == holder.GetType()) {
                value = Activator.CreateInstance(type);
                Fill(value);
            }
            field.SetValue(holder, value);
        }
    }

    /// <summary>
    /// A sprite one unit square.
    /// </summary>
    public static Sprite Sprite(string name) {
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(.5f, .5f), 1f);
        sprite.name = name;
        return sprite;
    }
}
