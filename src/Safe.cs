using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class for setting/getting "Encrypted" values.
/// Each value is stored scrambled, together with a checksum, so that a value changed
/// from outside the game can be detected.
/// 
/// To Use:
/// Safe.Set("myData", 123); // This will store a scrambled copy of the value
/// int myDataRead = Safe.Get("myData"); // This reads the number back, checking the checksum
/// to make sure its not been tampered with.
/// 
/// It also has built in methods to set/get bools, and to increment a value by 1 or by a specified amount like so
/// Safe.Inc("score",1);
/// 
/// Every few seconds the stored values are copied into new arrays, so they move around in memory.
/// </summary>
public class Safe : MonoBehaviour {

	private static Safe _instance;
	/// <summary>
	/// Set when a stored value fails its checksum.
	/// </summary>
	public static bool detect;


	/// The instance of this class. 
	/// We use a singleton class here.
	public static Safe instance{
		get{
			if ( _instance == null ){
				Debug.Log("Creating DebugX Instance");
				// The holder object is named DebugX although the component on it is Safe.
				GameObject holder = new GameObject("DebugX" );
				_instance = holder.AddComponent<Safe>();
				// The shuffle coroutine runs on the instance, so it starts the first time any
				// value is stored.
				_instance.StartCoroutine(_instance.Shuffle());
				DontDestroyOnLoad(holder);
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// This is the data storage for the Safe class
	/// </summary>
	static Dictionary<string,long[]> ints = new Dictionary<string, long[]>();
	
	/// <summary>
	/// Stores an int under the given name, scrambled and with a checksum.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static void Set( string name, int value ){
		// Stored as long.MaxValue minus three times the value; 5 becomes long.MaxValue - 15. The
		// multiply is done in int, so values beyond about 715 million overflow before widening.
		long num = long.MaxValue - value * 3;
		ints[name] = new long[]{num,instance.Checksum(num)};
	}
	

	/// <summary>
	/// Gets an int stored with Set, checking its checksum.
	/// </summary>
	/// <returns>
	/// The int.
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	public static int Get( string name ){
		// A missing key is only logged; the dictionary lookup below then throws.
		if ( !ints.ContainsKey(name) ) DebugX.LogError("Safe key not found:"+name);
		
		long[] vals = ints[name];
		Check(vals[0],vals[1]);
		
		
		// The cast to int applies before the division by 3, so the long difference is truncated to
		// int first.
		int ret = (int) (long.MaxValue - vals[0]) / 3;
		
		return ret;
	}
	

	/// <summary>
	/// A mismatch only sets detect and logs in the editor; the value is still returned.
	/// </summary>
	static void Check( long num, long checksum ){
		if ( checksum != instance.Checksum( num ) ){
			if ( Application.isEditor ){
				Debug.Log("hack detected!");
			}
			detect = true;
		}
	}
	
	
	/// <summary>
	/// Set/Get bool, stored in the smallest bit of a random even int, with a "1" for True and "0" for false,
	/// so it looks like any other stored int.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='value'>
	/// Value.
	/// </param>
	public static void SetBool( string name, bool value ){
		// An even number from 0 to 19998, made odd for true, so the stored number differs on every
		// call.
		int num = Random.Range(0,10000)*2;
		if ( value ) num++;
		
		long index = long.MaxValue - num * 3;
		ints[name] = new long[]{index,instance.Checksum(index)};
	}
	
	public static bool GetBool( string name ){
		if ( !ints.ContainsKey(name) ) DebugX.LogError("Safe key not found:"+name);
		
		long[] vals = ints[name];
		
		// No checksum check here, unlike Get.
		int num = (int) (long.MaxValue - vals[0]) / 3;
		return ( num%2 == 1);
	}
	
	
	/// <summary>
	/// Inc the specified name, and if you were to want a float - 
	/// well then you should store it like Safe.Set("dollars",(int)(dollars*100.0f)) and
	/// then convert it back with *0.01f.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	public static int Inc( string name ){
		return Inc(name,1);
	}
	/// <summary>
	/// Reads and checks the value, adds amt, and stores it with a new checksum.
	/// </summary>
	public static int Inc( string name, int amt ){
		int val = Get(name);
		val += amt;
		Set(name,val);
		
		
		return val;
	}
	
	
	/// <summary>
	/// Computes the checksum stored beside each value, used to detect tampering.
	/// If you alter it, values stored with the old one will fail the check.
	/// </summary>
	/// <returns>
	/// The sum.
	/// </returns>
	/// <param name='num'>
	/// Num.
	/// </param>
	public long Checksum( long num ){
		// Always returns a value from 10000 to 99998. For negative num the C# remainder is
		// negative or zero, which still gives a result in range.
		long a = num%999;
		long b = ((num * 877L) % 999 );
		long c = a*b*b;
		long d = (c % 89999);
		long e = d + 10000;
		return e;
	}
	
	/// <summary>
	/// Every few seconds copies all stored values into new arrays.
	/// </summary>
	/// <returns>
	/// The shuffle.
	/// </returns>
	public IEnumerator Shuffle(){
		while (true){
			// Waits a random 2 to 8 seconds between copies.
			yield return new WaitForSeconds(2+Random.value*6);
			
			Dictionary<string,long[]> newInts = new Dictionary<string, long[]> ();
			
			foreach( KeyValuePair<string,long[]> kvp in ints ){
				long[] newData = new long[]{kvp.Value[0],kvp.Value[1]};	
				newInts.Add(kvp.Key,newData);
			}
			
			// Replaces the whole dictionary; keys and values are unchanged, only the arrays are
			// new.
			ints = newInts;
		}
	}
}
