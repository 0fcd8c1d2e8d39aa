/*
 * Serves customer sprites through a static instance set in Awake; random indices run from 0 to
 * numCustomerSprites minus one.
 */
using UnityEngine;

public class CustomerSpritesManager : MonoBehaviour 
{
	public Sprite[] customerSprites;
	public int numCustomerSprites;
	public static CustomerSpritesManager instance;

	void Awake()
	{
		instance = this;
	}

	public int GetRandomSpriteIndex ()
	{
		return Random.Range (0, numCustomerSprites);
	}

	public Sprite GetSprite(int _index)
	{
		return customerSprites [_index];
	}
}
