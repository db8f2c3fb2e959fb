/*
 * A lazily created shared instance loads a texture from Resources by bundleName. It calls the
 * callback before returning, and a missing texture logs a warning and passes null.
 */
using System;
using Object = System.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.belvaro;

public class TextureLoader
{
    private static TextureLoader m_instance;

    public TextureLoader()
    {
        
    }

	public void LoadTextureAsyn(string bundleName, string assetName, Action<Texture2D> callBack)
	{
		Texture2D tex = Resources.Load(bundleName) as Texture2D;
		if (tex == null)
        {
			QualeniaLogger.LogWarning("Unable to find " + bundleName);
		}
		callBack(tex);
	}

	public static TextureLoader Instance
	{
		get 
		{  
			if( m_instance == null ) {
				m_instance = new TextureLoader();
			}
			return m_instance;
		}
	}
}
