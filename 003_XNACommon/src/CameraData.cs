/*
 * Stores camera keyframes: each node pairs a camera position and look-at target with a time, and a
 * track gathers nodes into a list through AddNode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XNACommon
{
    public class CameraNode
    {
        public Vector3 mPos;
        public Vector3 mTarget;
        public float mTime;

        public void Create(Vector3 lPos, Vector3 lTarget, float lTime)
        {
            mPos = lPos;
            mTarget = lTarget;
            mTime = lTime;
        }

    }
    [Serializable]
    public class CameraTrackData
    {
        /// <summary>
        /// Nodes stay in the order AddNode was called; nothing here sorts them by mTime or rejects
        /// duplicate times.
        /// </summary>
        public List<CameraNode> maNodes = new List<CameraNode>();

        public void AddNode(Vector3 lPos, Vector3 lTarget, float lTime)
        {
            // Each call builds a fresh node, so nodes added by separate calls never share an
            // instance.
            CameraNode node = new CameraNode();
            node.Create(lPos, lTarget, lTime);
            maNodes.Add(node);
        }        
    }
}
