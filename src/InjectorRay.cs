/*
 * Draws a wavy particle beam from Emitter to Target. Emit spawns zigs particles once and keeps
 * them. Each Update then lays them out along the line between the two objects' centers, sliding
 * them forward and back over a 0.6-second cycle. With m_useNoise, it also shakes them with Perlin
 * noise that grows toward the target end. StopEmit drops the particles so a later Emit can spawn a
 * fresh set.
 */
using UnityEngine;

public class InjectorRay : MonoBehaviour {
   GameObject target;
    public  GameObject Target
    {
		get{
        	return target;
		}
		set{
			target = value;
		}
    }
    public GameObject Emitter
	{
		get{
        	return emitter;
		}
		set{
			emitter = value;
		}
    }

   GameObject emitter;

   Perlin noise;
   float oneOverZigs;

   [HideInInspector]
   public Particle[] particles ;

   [HideInInspector]
   public float[] particleSize;

   public int zigs = 100;
   public float speed = 1f;
   public float scale = 1f;
   public bool m_useNoise = true;
   float time;
   bool isReverse;
   float timeCircle = 0.6f;

   // Use this for initialization
   void Start () {
       oneOverZigs = 1f / zigs;
       particleEmitter.emit = false;    
    }
	
	 public void Emit () {
        // Spawns only when no set is held, so repeated calls while the beam is up do nothing until
        // StopEmit runs.
        if (!particleEmitter.emit && particles == null)
		{
			if(Target == null || Target.collider == null)
			{
				return;
			}
			// Recomputed here so a zigs value changed after Start still spaces the particles
			// evenly.
			oneOverZigs = 1f / zigs;

        	particleEmitter.Emit (zigs);
        	particles = particleEmitter.particles;

         	//store the size, as it seems to be getting mixed up with scale
         	particleSize = new float[particles.Length];
		
         	for (int i=0;i<particles.Length;i++){
             		particleSize[i]= particles[i].size;
         	}
         }
    }
	public void StopEmit()
	{
		particleEmitter.emit = false;
        particles = particleEmitter.particles = null;    
	}
    void Update () {
        //create the noise class if it's null
        if (noise == null)
            noise = new Perlin ();

        float tim = Time.time * speed * 0.1365143f;
        float tim1 = Time.time * speed * 1.21688f;
        float tim2 = Time.time * speed * 2.5564f;
       
       	if(particles == null) return;
       	// time ping-pongs between 0 and timeCircle, giving the back-and-forth slide.
       	if(!isReverse)
		{
			time += Time.deltaTime;
			if(time > timeCircle)
			{
				time = timeCircle;
				isReverse = true;
			}
		}
		else
		{
			time -= Time.deltaTime;
			if(time < 0)
			{
				time = 0;
				isReverse = false;
			}
		}
		if(Target == null ||Target.collider == null || Emitter == null)
		{
			return;
		}
        for (int i=0;i<particles.Length;i++){
			// Particle i sits at fraction (i + time/timeCircle)/zigs of the way. With zigs 100, i
			// 50 and time 0.3 that is 0.505, so each particle slides at most one slot toward the
			// target and back. The emitter end uses its collider center when it has one, else its
			// position.
			Vector3 noiseHandEnemyPos = Vector3.Lerp(Emitter.collider?Emitter.collider.bounds.center:Emitter.transform.position, Target.collider.bounds.center, oneOverZigs * i + oneOverZigs*time/timeCircle);
             //change the particle position to the new noise position
			
			  Vector3 noiseOffset = Vector3.zero;
			if(m_useNoise)
			{
				noiseOffset = new Vector3 (noise.Noise (tim + noiseHandEnemyPos.x, tim + noiseHandEnemyPos.y, tim + noiseHandEnemyPos.z),
			                          	noise.Noise (tim1 + noiseHandEnemyPos.x, tim1 + noiseHandEnemyPos.y, tim1 + noiseHandEnemyPos.z),
			                          noise.Noise (tim2 + noiseHandEnemyPos.x, tim2 + noiseHandEnemyPos.y, tim2 + noiseHandEnemyPos.z));
			}
			// The offset scales with i/zigs, so the first particle stays on the line and the last
			// gets about a third of scale times the noise.
			noiseHandEnemyPos += noiseOffset*scale * (i*oneOverZigs)/3;
             particles[i].position = noiseHandEnemyPos;
            particles[i].color = Color.white ;
			particles[i].energy = 1;
        }

		// Particles are written back so the emitter shows the new positions.
		particleEmitter.particles = particles;
    }
}
