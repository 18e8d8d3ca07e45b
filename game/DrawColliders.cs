/*
 * Draws the scene's box and mesh colliders with the given mesh and materials. Non-trigger
 * colliders get the wall material when their physic material is named "Wall", and the other
 * material otherwise. Trigger boxes that carry a KillTriggerScript get the out-of-bounds material.
 * Graphics.DrawMesh renders for one frame only, so Draw must be called every frame to stay
 * visible; Update does nothing.
 */
using UnityEngine;

class DrawColliders : MonoBehaviour
{
    public bool showCollision;

    public Mesh mesh;

    public Material wallColliderMaterial;
    public Material otherColliderMaterial;
    public Material outOfBoundsColliderMaterial;

    public float colliderVisualizationOffset = 0.1f;


    void Update()
    {

    }

    public void Draw()
    {
        BoxCollider[] boxColliders = (BoxCollider[])FindObjectsOfType(typeof(BoxCollider));
        foreach (BoxCollider box in boxColliders)
        {
            if (box.isTrigger == false)
            {
                Material material = box.sharedMaterial != null && box.sharedMaterial.name == "Wall" ? wallColliderMaterial : otherColliderMaterial;

                // The box's world centre is the transform position plus the rotated local center.
                // Scale multiplies lossy scale by box size, so a mesh one unit across with scale 2
                // and size 3 spans 6 units.
                Matrix4x4 m = Matrix4x4.TRS(box.transform.position + box.transform.rotation * box.center,
                    box.transform.rotation, Vector3.Scale(box.transform.lossyScale, box.size));

                Graphics.DrawMesh(mesh, m, material, 0);
            }
            else
            {
                KillTriggerScript killer = box.gameObject.GetComponent<KillTriggerScript>();

                if (killer != null)
                {
                    // Kill-trigger boxes are drawn half a world unit above the box centre.
                    Matrix4x4 m = Matrix4x4.TRS(box.transform.position + box.transform.rotation * box.center + Vector3.up * 0.5f,
                        box.transform.rotation, Vector3.Scale(box.transform.lossyScale, box.size));

                    Graphics.DrawMesh(mesh, m, outOfBoundsColliderMaterial, 0);
                }
            }
        }

        MeshCollider[] meshColliders = (MeshCollider[])FindObjectsOfType(typeof(MeshCollider));
        // Inside this loop, mesh names the collider and hides the field, so sharedMesh below is
        // the collider's own mesh.
        foreach (MeshCollider mesh in meshColliders)
        {
            if (mesh.isTrigger == false)
            {
                Material material = mesh.sharedMaterial != null && mesh.sharedMaterial.name == "Wall" ? wallColliderMaterial : otherColliderMaterial;

                // The mesh is placed at the transform, lifted by colliderVisualizationOffset; the
                // collider's own center plays no part.
                Matrix4x4 m = Matrix4x4.TRS(mesh.transform.position + Vector3.up * colliderVisualizationOffset,
                    mesh.transform.rotation, mesh.transform.lossyScale);

                Graphics.DrawMesh(mesh.sharedMesh, m, material, 0);
            }
        }
    }

} // class DrawColliders
