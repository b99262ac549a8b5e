/*
 * Builds, once at start, a pool of inactive enemy objects for each tagged spawner, so that
 * spawners can later reuse them. For each spawner it walks the prefab array together with the
 * matching count array and instantiates that many copies of each prefab. It swaps in a prefab's
 * advanced version when the endless level asks for one, or otherwise when the selected wave is
 * above the maximum level. The static Active reference is set only after every spawner has been
 * filled.
 */
using UnityEngine;
using System.Collections.Generic;

/******
 *  class: EnemyPool
 *      purpose: the singleton class holding the enemies of every spawner.
 *                  for each spawner the enemies are created up front and
 *                  deactivated, using the advanced version of an enemy when
 *                  the level asks for it.
 */
public class EnemyPool : MonoBehaviour {
    /// <summary>
    /// Set only at the end of InitEnemysInPool, so it stays null in network mode and while the pool
    /// is still being built.
    /// </summary>
    public static EnemyPool Active = null;
    /// <summary>
    /// For each spawner, the outer list index matches that spawner's m_enemyPrefabs index and each
    /// inner list holds the pooled copies of that prefab.
    /// </summary>
    public Dictionary<Spawner, List<List<GameObject>>> EnemyInPool;
    // Use this for initialization
    void Start() {
        InitEnemysInPool();
    }

    public void InitEnemysInPool() {
        // In network mode no pool is built and Active stays null.
        if (Global.IsNetWork) {
            return;
        }
        EnemyInPool = new Dictionary<Spawner, List<List<GameObject>>>();
        GameObject[] spawners = GameObject.FindGameObjectsWithTag(Global.SPAWNER_TAG);
        foreach (GameObject spawner in spawners) {
            Spawner tmpSpawner = spawner.GetComponent("Spawner") as Spawner;
            if (tmpSpawner) {
                List<List<GameObject>> tmpObjects = new List<List<GameObject>>();
                for (int j = 0; j < tmpSpawner.m_enemyPrefabs.Length; j++) {
                    List<GameObject> tmp = new List<GameObject>();
                    // m_enemyNumber is read in parallel with m_enemyPrefabs, so index j gives the
                    // copy count for prefab j; for example, 4 gives four inactive copies.
                    for (int i = 0; i < tmpSpawner.m_enemyNumber[j]; ++i) {
                        GameObject obj = tmpSpawner.m_enemyPrefabs[j];
                        bool useAdvancedEnemy = false;
                        // The advanced prefab is used only when it exists; otherwise the base
                        // prefab is kept and the copy is not flagged.
                        if (EndlessLevel.Active) {
                            if (EndlessLevel.Active.UsingAdvancedEnemy()) {
                                Enemy tmpEnemy = obj.GetComponent<Enemy>();
                                if (tmpEnemy.m_advancedVersion != null) {
                                    obj = tmpEnemy.m_advancedVersion;
                                    useAdvancedEnemy = true;
                                }
                            }
                        }
                        else {
                            int lv = Global.SelectedWave;
                            if (lv > Global.MAX_LEVEL) {
                                Enemy tmpEnemy = obj.GetComponent<Enemy>();
                                if (tmpEnemy.m_advancedVersion != null) {
                                    obj = tmpEnemy.m_advancedVersion;
                                    useAdvancedEnemy = true;
                                }
                            }
                        }

                        GameObject newEnemyObject = (GameObject)Instantiate(
                              obj, Actor.INVALID_POS, Quaternion.identity);
                        // The mesh prefab is read from the base prefab's Actor, not from the
                        // advanced one; the new mesh becomes a child of the pooled copy.
                        Actor tmpActor = tmpSpawner.m_enemyPrefabs[j].GetComponent<Actor>();
                        if (tmpActor && tmpActor.m_meshPrefab) {
                            GameObject meshObject = (GameObject)Instantiate(
                                  tmpActor.m_meshPrefab, Actor.INVALID_POS, Quaternion.identity);
                            tmpActor.MeshObject = meshObject;
                            meshObject.name = Global.MESH_CHILD_NAME;
                            meshObject.transform.parent = newEnemyObject.transform;
                        }
                        Enemy tmpEnenmy = newEnemyObject.GetComponent<Enemy>();
                        // Marks copies built from an advanced version.
                        if (tmpEnenmy && useAdvancedEnemy) {
                            tmpEnenmy.m_isAdv = true;
                        }
                        // Copies are parked at INVALID_POS and deactivated with their children, so
                        // they stay hidden until a spawner uses them.
                        newEnemyObject.SetActiveRecursively(false);
                        tmp.Add(newEnemyObject);
                    }
                    tmpObjects.Add(tmp);
                }
                EnemyInPool.Add(tmpSpawner, tmpObjects);
            }
        }
        Active = this;
    }

    // Update is called once per frame
    void Update() {

    }
}
