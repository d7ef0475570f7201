/*
 * On Awake, asks PoolManager to call RunMe, which logs the pool's name, once poolName's pool is
 * created.
 */
using UnityEngine;
using PathologicalGames;

public class OnCreatedDelegateExample : MonoBehaviour {
	public string poolName = "Shapes";
	
	void Awake() {
		PoolManager.Pools.AddOnCreatedDelegate(poolName, RunMe);
	}
	
	public void RunMe(SpawnPool pool){
		Debug.Log( "OnCreatedDelegateExample RunMe ran for pool " + pool.poolName );
	}
}
