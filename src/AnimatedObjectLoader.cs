/*
 * Instantiates the "Scene/AnimatedObject" resource and tells its AnimatedObject component to
 * create a fixed sku for the requested type. All three creature levels share one sku. The UI
 * variant then disables every Animator in the hierarchy and moves particle systems to the "UI"
 * layer. The scene variant builds only the chest type; other types return the bare instance.
 */
using UnityEngine;

public class AnimatedObjectLoader
{
	public static GameObject load4UI(eType _type)
	{
		GameObject original = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scene/AnimatedObject"));
		switch (_type)
		{
			case eType.E_GATCHA_PACK_LEVEL_1:
				original.GetComponent<AnimatedObject>().create("animated_object_0004");
				break;

			case eType.E_GATCHA_PACK_LEVEL_2:
				original.GetComponent<AnimatedObject>().create("animated_object_0005");
				break;

			case eType.E_GATCHA_PACK_LEVEL_3:
				original.GetComponent<AnimatedObject>().create("animated_object_0006");
				break;

			case eType.E_GATCHA_CREATURE_LEVEL_1:
				original.GetComponent<AnimatedObject>().create("animated_object_0003");
				break;

			case eType.E_GATCHA_CREATURE_LEVEL_2:
				original.GetComponent<AnimatedObject>().create("animated_object_0003");
				break;

			case eType.E_GATCHA_CREATURE_LEVEL_3:
				original.GetComponent<AnimatedObject>().create("animated_object_0003");
				break;
		}
		if (original != null)
		{
			// GetComponentsInChildren includes the root itself, so its own Animator or particle
			// system is handled too.
			Transform[] componentsInChildren = original.transform.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				if (transform.GetComponent<Animator>() != null)
				{
					transform.GetComponent<Animator>().enabled = false;
				}
				if (transform.GetComponent<ParticleSystem>() != null)
				{
					UIUtils.setLayer(transform.gameObject, "UI", null, -1, false);
				}
			}
		}
		return original;
	}

	public static GameObject load4Scene(eType _type)
	{
		GameObject original = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Scene/AnimatedObject"));
		if (_type == eType.E_GAME_CHEST_LEVEL_1)
		{
			original.GetComponent<AnimatedObject>().create("animated_object_0000");
		}
		return original;
	}

	/// <summary>
	/// Maps the name "chest" to the chest type; any other name returns null without instantiating
	/// anything.
	/// </summary>
	public static GameObject load4Scene(string _name)
	{
		if (_name == "chest")
		{
			return load4Scene(eType.E_GAME_CHEST_LEVEL_1);
		}
		return null;
	}

	public enum eType
	{
		E_GATCHA_PACK_LEVEL_1,
		E_GATCHA_PACK_LEVEL_2,
		E_GATCHA_PACK_LEVEL_3,
		E_GATCHA_CREATURE_LEVEL_1,
		E_GATCHA_CREATURE_LEVEL_2,
		E_GATCHA_CREATURE_LEVEL_3,
		E_GAME_CHEST_LEVEL_1
	}
}
