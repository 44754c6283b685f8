// Stand-in for the parts of the ML-Agents toolkit (MLAgents) that the scripts call: the academy's
// step loop, the agent's rewards and observations, ray perception and the Monitor readout, with the
// host standing in for the trainer. ML-Agents itself can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MLAgents {

    public class Academy : MonoBehaviour {

        bool initialized;

        public virtual void AcademyReset () {
        }

        public virtual void AcademyStep () {
        }

        // One fixed step: the trainer's action, or null for each agent's own Heuristic.
        public void EnvironmentStep (float[] action) {
            // Unlike ML-Agents, where the academy steps itself on each FixedUpdate, nothing here
            // steps unless the host calls this. An agent marked done is reset at the start of the
            // following call, and the one action array goes to every agent alike.
            Agent[] agents = FindObjectsOfType<Agent> ();
            if (!initialized) {
                initialized = true;
                AcademyReset ();
                foreach (Agent agent in agents) {
                    agent.AgentReset ();
                }
            }
            foreach (Agent agent in agents) {
                if (agent.IsDone ()) {
                    agent.AgentReset ();
                    agent.done = false;
                    agent.cumulativeReward = 0f;
                }
                agent.reward = 0f;
                agent.vectorObs.Clear ();
                agent.CollectObservations ();
            }
            AcademyStep ();
            foreach (Agent agent in agents) {
                agent.AgentAction (action ?? agent.Heuristic (), "");
            }
        }
    }

    public class Agent : MonoBehaviour {

        internal bool done;
        internal float reward;
        internal float cumulativeReward;
        // This step's observations, for the host to read.
        public readonly List<float> vectorObs = new List<float> ();

        public virtual void AgentReset () {
        }

        public virtual void CollectObservations () {
        }

        public virtual void AgentAction (float[] vectorAction, string textAction) {
        }

        public virtual float[] Heuristic () {
            return new float[0];
        }

        public void AddReward (float increment) {
            reward += increment;
            cumulativeReward += increment;
        }

        public float GetReward () {
            return reward;
        }

        public float GetCumulativeReward () {
            return cumulativeReward;
        }

        public void Done () {
            done = true;
        }

        public bool IsDone () {
            return done;
        }

        public void AddVectorObs (float observation) {
            vectorObs.Add (observation);
        }

        public void AddVectorObs (Vector3 observation) {
            vectorObs.AddRange (new float[] { observation.x, observation.y, observation.z });
        }

        public void AddVectorObs (Quaternion observation) {
            vectorObs.AddRange (new float[] { observation.x, observation.y, observation.z, observation.w });
        }

        public void AddVectorObs (List<float> observation) {
            vectorObs.AddRange (observation);
        }
    }

    public class RayPerception : MonoBehaviour {

        // Per ray: one slot a detectable tag, one for nothing hit, then the hit distance / rayDistance.
        public List<float> Perceive (float rayDistance, float[] rayAngles, string[] detectableObjects,
            float startOffset, float endOffset) {
            List<float> perception = new List<float> ();
            foreach (float angle in rayAngles) {
                double radians = angle * Math.PI / 180.0;
                Vector3 start = transform.position + new Vector3 (0f, startOffset, 0f);
                Vector3 end = transform.position + new Vector3 (0f, endOffset, 0f)
                    + transform.rotation * new Vector3 ((float) Math.Cos (radians), 0f, (float) Math.Sin (radians)) * rayDistance;
                float[] ray = new float[detectableObjects.Length + 2];
                RaycastHit hit;
                // This casts a thin ray, where the toolkit's RayPerception3D casts a sphere of
                // radius 0.5, so this stub can miss objects that only graze the ray.
                if (Physics.Raycast (start, end - start, out hit, rayDistance)) {
                    int tag = Array.FindIndex (detectableObjects, hit.collider.gameObject.CompareTag);
                    if (tag >= 0) {
                        ray[tag] = 1f;
                    }
                    ray[detectableObjects.Length + 1] = hit.distance / rayDistance;
                } else {
                    ray[detectableObjects.Length] = 1f;
                }
                perception.AddRange (ray);
            }
            return perception;
        }
    }

    public static class Monitor {

        static bool active;

        public static void SetActive (bool active) {
            Monitor.active = active;
        }

        // The stand-in for the on-screen readout: one printed line.
        public static void Log (string key, string value) {
            if (active) {
                Console.WriteLine (key + ": " + value);
            }
        }
    }
}
