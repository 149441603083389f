/*
 * Builds the small pieces of geometry and math that other code shares: an inverted look transform
 * for a light, unit quad and cube vertex/index buffers on the game's graphics device, per-vertex
 * tangent frames, random unit vectors, a rotation between two vectors, and axis vectors and
 * matrices for the six Direction values. Every method is static and keeps no state of its own. The
 * buffer builders read the device from GameManager, and the random helpers read GameManager.rand.
 * CreateCube passes its vertex and index arrays through ComputeTangentSpace when tangents are
 * requested. The textured CreatePlane overload runs each corner's UV through TransformUVCoord and
 * then applies optional mirroring.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectFluid
{
    #region Class Header
    /// <summary>
    /// Geometric utility class
    /// </summary>
    public static class GeoUtils
    {
        /// <summary>
        /// Returns the inverted transform of lining up a position and direction
        /// </summary>
        public static void CreateLightView(out Matrix outp, ref Vector3 Position, ref Vector3 Direction)
        {
            Vector3 right, up;
            // When Direction is within about 11 degrees of vertical (|Y| > .98 for a unit vector),
            // crossing it with UnitY would give a near-zero right vector, so UnitX is used as the
            // helper axis instead.
            if (Math.Abs(Direction.Y) > .98f)
            {
                up = Vector3.UnitX;
                right = Vector3.Cross(Direction, Vector3.UnitX);
                // up = -(Direction × right) = right × Direction, which is perpendicular to both,
                // so it is never parallel to Direction.
                up = -Vector3.Cross(Direction, right);

            }
            else
            {
                right = Vector3.Cross(Direction, Vector3.UnitY);
                up = -Vector3.Cross(Direction, right);
            }

            // CreateWorld places an object at Position facing Direction; inverting it gives the
            // transform from world space into the light's own frame, in effect a view matrix.
            outp = Matrix.CreateWorld(Position, Direction, up);
            outp = Matrix.Invert(outp);


        }

        #region Plane


        #region Create


        /// <summary>
        /// Creates a VertexBuffer and IndexBuffer for a plane using PositionNormalTextureCoord verteces.
        /// </summary>
        public static void CreatePlane(out VertexBuffer verts, out IndexBuffer indices)
        {
            GraphicsDevice device = GameManager.Renderer.GraphicsDevice;

            // A unit quad on the XZ plane at y=0 from (0,0,0) to (1,0,1) with normal +Y; u follows
            // x and v follows z.
            VertexPositionNormalTexture[] outverts = new VertexPositionNormalTexture[] {
               new VertexPositionNormalTexture(new Vector3(1,0,0), Vector3.Up, new Vector2(1,0)),
               new VertexPositionNormalTexture(new Vector3(0,0,0), Vector3.Up, new Vector2(0,0)),
               new VertexPositionNormalTexture(new Vector3(0,0,1), Vector3.Up, new Vector2(0,1)),
               new VertexPositionNormalTexture(new Vector3(1,0,1), Vector3.Up, new Vector2(1,1))
            };

            verts = new VertexBuffer(device, VertexPositionNormalTexture.VertexDeclaration, outverts.Length, BufferUsage.WriteOnly);
            verts.SetData(outverts);

            // Two triangles, (0,1,2) and (2,3,0). For the first, (p1-p0)×(p2-p0) =
            // (-1,0,0)×(-1,0,1) = (0,1,0), so both wind counterclockwise seen from +Y, in line
            // with the normals.
            ushort[] outind = new ushort[] { 0, 1, 2, 2, 3, 0 };

            // SixteenBits matches the ushort array.
            indices = new IndexBuffer(device, IndexElementSize.SixteenBits, outind.Length, BufferUsage.WriteOnly);
            indices.SetData(outind);


        }

        /// <summary>
        /// Scales a UV, optionally rotates it by rotation radians about the center of the scaled
        /// tile, and adds offset. With rotatePost the offset is added before rotating, and the
        /// pivot is shifted by the same offset so it stays on the tile's center. Example with
        /// rotatePost false: uv (1,0), scale (2,2), rotation π/2 gives scaled (2,0); minus pivot
        /// (1,1) gives (1,-1), which rotates to (1,1); adding the pivot back gives (2,2), and then
        /// offset is added.
        /// </summary>
        public static Vector2 TransformUVCoord(Vector2 uv, ref Vector2 offset, ref Vector2 scale, float rotation, bool rotatePost = false)
        {

            // Works in a Vector3 with z=0 so that the Z rotation matrix can be applied.
            Vector3 outp = new Vector3(uv.X, uv.Y, 0);
            outp.X *= scale.X;
            outp.Y *= scale.Y;

            if (rotatePost)
            {
                outp.X += offset.X;
                outp.Y += offset.Y;
            }


            // Angles within 0.0001 radians of zero skip the matrix work and leave the point
            // unrotated.
            if (Math.Abs(rotation) > .0001f)
            {
                // Moves the pivot to the origin so the rotation turns the point about the pivot
                // rather than about (0,0).
                outp.X -= (.5f * scale.X) + (rotatePost ? offset.X : 0);
                outp.Y -= (.5f * scale.Y) + (rotatePost ? offset.Y : 0);

                Matrix mat = Matrix.CreateRotationZ(rotation);
                Vector3.Transform(ref outp, ref mat, out outp);

                outp.X += (.5f * scale.X) + (rotatePost ? offset.X : 0);
                outp.Y += (.5f * scale.Y) + (rotatePost ? offset.Y : 0);

            }



            // Without rotatePost the offset is applied last, shifting the already rotated
            // coordinate.
            if (!rotatePost)
            {
                outp.X += offset.X;
                outp.Y += offset.Y;
            }

            return new Vector2(outp.X, outp.Y);
        }

        /// <summary>
        /// Creates a VertexBuffer and IndexBuffer for a plane using PositionNormalTextureCoord verteces.
        /// </summary>
        public static void CreatePlane(out VertexBuffer verts, out IndexBuffer indices, Vector2 offset, Vector2 scale, float rotation, bool mirrorX, bool mirrorY, bool rotatePost)
        {
            GraphicsDevice device = GameManager.Renderer.GraphicsDevice;


            // Same quad and winding as the other overload, but the base v is 1 - z (corner (1,0,0)
            // starts at uv (1,1)), so the texture runs the other way along z before
            // TransformUVCoord is applied.
            VertexPositionNormalTexture[] outverts = new VertexPositionNormalTexture[] {
               new VertexPositionNormalTexture(new Vector3(1,0,0), Vector3.Up, TransformUVCoord(new Vector2(1,1),ref offset, ref scale,rotation,rotatePost)),
               new VertexPositionNormalTexture(new Vector3(0,0,0), Vector3.Up, TransformUVCoord(new Vector2(0,1),ref offset, ref scale,rotation,rotatePost)),
               new VertexPositionNormalTexture(new Vector3(0,0,1), Vector3.Up, TransformUVCoord(new Vector2(0,0),ref offset, ref scale,rotation,rotatePost)),
               new VertexPositionNormalTexture(new Vector3(1,0,1), Vector3.Up, TransformUVCoord(new Vector2(1,0),ref offset, ref scale,rotation,rotatePost))
            };

            // Mirroring reflects the already transformed values with 1 - u. For example, u 0.2
            // becomes 0.8, and with scale 2 a u of 2 becomes -1.
            if (mirrorX)
            {
                for (int i = 0; i < 4; i++)
                    outverts[i].TextureCoordinate.X = 1.0f - outverts[i].TextureCoordinate.X;
            }

            // Same reflection for v; setting both flags reflects both axes.
            if (mirrorY)
            {
                for (int i = 0; i < 4; i++)
                    outverts[i].TextureCoordinate.Y = 1.0f - outverts[i].TextureCoordinate.Y;
            }

            verts = new VertexBuffer(device, VertexPositionNormalTexture.VertexDeclaration, outverts.Length, BufferUsage.WriteOnly);
            verts.SetData(outverts);

            ushort[] outind = new ushort[] { 0, 1, 2, 2, 3, 0 };

            indices = new IndexBuffer(device, IndexElementSize.SixteenBits, outind.Length, BufferUsage.WriteOnly);
            indices.SetData(outind);
        }



        #endregion

        #endregion

        #region Cube

        /// <summary>
        /// Generates a brush cube with UV texture coordinates.
        /// </summary>
        public static void CreateCube(out VertexBuffer cube_verts, out IndexBuffer cube_indices, Boolean genTangentSpace = false, Boolean pack = true)
        {
            // Six faces of two triangles each, (4k+2,4k+1,4k) and (4k+3,4k+2,4k) for face k, 36
            // indices in all; no index crosses into another face's four vertices.
            ushort[] indices = new ushort[] {
                    2, 1, 0, /* Bottom */
                    3, 2, 0, 
                        
                    6, 5, 4, /* Top */
                    7, 6, 4, 

                        
                    10, 9, 8, /* Right */
                    11, 10, 8, 

                    14, 13, 12, /* Left */
                    15, 14, 12, 
                    
                    18, 17, 16, /* Forward */
                    19, 18, 16, 
                    
                    22, 21, 20, /* Back */
                    23, 22, 20};

            // Each face has its own four vertices so every corner carries that face's flat normal
            // and its own UVs, 24 vertices in all.
            VertexPositionNormalTexture[] cube_verts2 = new VertexPositionNormalTexture[] {
            
            // bottom
            new VertexPositionNormalTexture(new Vector3(0, 0, 1), new Vector3(0, -1, -0), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, -1, 0), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(1, 0, 1), new Vector3(0, -1, 0), new Vector2(0,1)),
                    
            //top
            new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(0, 1, -0), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(0, 1, 0), new Vector3(0, 1, -0), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(0, 1, 1), new Vector3(0, 1, -0), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(1, 1, 1), new Vector3(0, 1, -0), new Vector2(0,1)),
            
            //right
            new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(1, 0, -0), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(1, 0, -0), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(1, 1, 1), new Vector3(1, 0, -0), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(1, 0, 1), new Vector3(1, 0, -0), new Vector2(0,1)),
    
            //left
            new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(-0, -0, -1), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(0, 1, 0), new Vector3(-0, -0, -1), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(-0, -0, -1), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(-0, -0, -1), new Vector2(0,1)),
            
            //forward
            new VertexPositionNormalTexture(new Vector3(0, 0, 1), new Vector3(-1, -0, 0), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(0, 1, 1), new Vector3(-1, -0, 0), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(0, 1, 0), new Vector3(-1, -0, 0), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(-1, -0, 0), new Vector2(0,1)),
            
            //back
            new VertexPositionNormalTexture(new Vector3(0, 1, 1), new Vector3(0, 0, 1), new Vector2(0,0)),
            new VertexPositionNormalTexture(new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector2(1,0)),
            new VertexPositionNormalTexture(new Vector3(1, 0, 1), new Vector3(0, 0, 1), new Vector2(1,1)),
            new VertexPositionNormalTexture(new Vector3(1, 1, 1), new Vector3(0, 0, 1), new Vector2(0,1)),
            };

            // The counts 36 here and 24 below are fixed to these arrays, so changing the shape
            // means changing both.
            cube_indices = new IndexBuffer(GameManager.GraphicsDevice, typeof(ushort), 36, BufferUsage.WriteOnly);
            cube_indices.SetData(indices);

            // pack selects the Packed* vertex types, each built one vertex at a time through its
            // constructor; genTangentSpace selects the tangent/bitangent layout and runs
            // ComputeTangentSpace first.
            if (pack)
            {
                cube_verts = new VertexBuffer(GameManager.GraphicsDevice, genTangentSpace ?
                    PackedVertexPositionNormalTextureTangentBitangent.InstanceVertexDeclaration : VertexPositionNormalTexture.VertexDeclaration,
                    24, BufferUsage.WriteOnly);

                if (!genTangentSpace)
                {
                    PackedVertexPositionNormalTexture[] packedCubeVerts = new PackedVertexPositionNormalTexture[cube_verts2.Length];
                    for (Int32 i = 0; i < cube_verts2.Length; i++)
                    {
                        packedCubeVerts[i] = new PackedVertexPositionNormalTexture(cube_verts2[i]);

                    }
                    cube_verts.SetData(packedCubeVerts);
                }
                else
                {
                    // Tangents are computed from the unpacked floats and only then converted.
                    VertexPositionNormalTextureTangentBitangent[] verts = ComputeTangentSpace(cube_verts2, indices);
                    PackedVertexPositionNormalTextureTangentBitangent[] packed = new PackedVertexPositionNormalTextureTangentBitangent[verts.Length];
                    for (Int32 i = 0; i < verts.Length; i++)
                    {


                        packed[i] = new PackedVertexPositionNormalTextureTangentBitangent(verts[i]);
                    }
                    cube_verts.SetData(packed);
                }
            }
            else
            {
                // Unpacked path: the arrays are uploaded as they are, with or without the computed
                // tangent frame.
                cube_verts = new VertexBuffer(GameManager.GraphicsDevice, genTangentSpace ?
                    VertexPositionNormalTextureTangentBitangent.InstanceVertexDeclaration : VertexPositionNormalTexture.VertexDeclaration,
                    24, BufferUsage.WriteOnly);
                if (!genTangentSpace)
                    cube_verts.SetData(cube_verts2);
                else
                {
                    cube_verts.SetData(ComputeTangentSpace(cube_verts2, indices));
                }
            }


        }

        #endregion

        #region Tangent space

        /// <summary>
        /// Derives a tangent frame per vertex from positions, UVs and triangle indices. indices
        /// must hold whole triangles (length a multiple of 3) and point only at entries of input,
        /// or the array reads throw. A vertex that no triangle uses keeps a zero accumulated
        /// tangent.
        /// </summary>
        public static VertexPositionNormalTextureTangentBitangent[] ComputeTangentSpace(VertexPositionNormalTexture[] input, UInt16[] indices)
        {
            // Per-vertex sums of the face tangents and binormals of every triangle that uses the
            // vertex; the face vectors are not normalized before summing, so their lengths weight
            // the sum.
            Vector3[] accTangent = new Vector3[input.Length];
            Vector3[] accBinormal = new Vector3[input.Length];

            //Accumulate:
            for (int i = 0; i < indices.Length; i += 3)
            {
                UInt16 index0 = indices[i];
                UInt16 index1 = indices[i + 1];
                UInt16 index2 = indices[i + 2];

                Vector3 p0 = input[index0].Position;
                Vector3 p1 = input[index1].Position;
                Vector3 p2 = input[index2].Position;

                Vector2 uv0 = input[index0].TextureCoordinate;
                Vector2 uv1 = input[index1].TextureCoordinate;
                Vector2 uv2 = input[index2].TextureCoordinate;

                // Edge vectors from p0 to p1 and p2, with the matching UV deltas below.
                float x1 = p1.X - p0.X;
                float x2 = p2.X - p0.X;
                float y1 = p1.Y - p0.Y;
                float y2 = p2.Y - p0.Y;
                float z1 = p1.Z - p0.Z;
                float z2 = p2.Z - p0.Z;

                float s1 = uv1.X - uv0.X;
                float s2 = uv2.X - uv0.X;
                float t1 = uv1.Y - uv0.Y;
                float t2 = uv2.Y - uv0.Y;

                // r is 1 over the UV determinant. Collinear UVs make the determinant zero, so r
                // becomes infinity and this triangle's contributions turn infinite or NaN.
                float r = 1.0f / (s1 * t2 - s2 * t1);

                // Solves e1 = s1·T + t1·B and e2 = s2·T + t2·B for T and B. For the cube's first
                // bottom triangle (2,1,0): e1=(-1,0,0), e2=(-1,0,1), s1=0, t1=-1, s2=-1, t2=-1,
                // det=-1, giving T=(0,0,-1) and B=(1,0,0), so u grows toward -z and v toward +x.
                Vector3 tangent = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
                Vector3 binormal = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

                // Every corner of the triangle gets the same face tangent added.
                accTangent[index0] += tangent;
                accTangent[index1] += tangent;
                accTangent[index2] += tangent;

                accBinormal[index0] += binormal;
                accBinormal[index1] += binormal;
                accBinormal[index2] += binormal;
            }

            //Compute:
            VertexPositionNormalTextureTangentBitangent[] output = new VertexPositionNormalTextureTangentBitangent[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                Vector3 n = input[i].Normal;
                Vector3 t = accTangent[i];
                output[i].Position = input[i].Position;
                output[i].Normal = input[i].Normal;
                output[i].Normal.Normalize();
                output[i].TextureCoordinate = input[i].TextureCoordinate;
                // Gram–Schmidt step: removes the part of the summed tangent that lies along the
                // normal, so the tangent lies in the surface before it is normalized. It uses the
                // input normal as given, not the normalized copy stored above.
                output[i].Tangent = t - (n * Vector3.Dot(n, t));
                output[i].Tangent.Normalize();

                // The bitangent is rebuilt from the normal and tangent so the frame is orthogonal;
                // the accumulated binormal only decides its sign.
                output[i].Bitangent = Vector3.Cross(output[i].Normal, output[i].Tangent);
                // If N × T points away from the summed binormal, the UV mapping is mirrored at
                // this vertex, so the bitangent is flipped to follow v. In the cube example N×T =
                // (0,-1,0)×(0,0,-1) = (1,0,0), which lies along B, so there is no flip.
                if (Vector3.Dot(Vector3.Cross(n, t), accBinormal[i]) < 0.0f)
                {
                    output[i].Bitangent *= -1.0f;
                }

            }
            return output;
        }

        #endregion


     
        

        #region Random vectors

        public static Vector2 RandomVec2()
        {
            QUARAREN.ThreadSafeRandom rand = GameManager.rand;
            Vector2 outvec;
            // Each component is NextDouble scaled by 2 minus 1, so [0,1) becomes [-1,1). The loop
            // retries while the length squared is under .001 (length about 0.032), so the
            // normalize below never divides by a near-zero length.
            do
            {
                float randomX = (float)rand.NextDouble() * 2 - 1;
                float randomY = (float)rand.NextDouble() * 2 - 1;
                outvec = new Vector2(randomX, randomY);
            } while (outvec.LengthSquared() < .001f);

            outvec.Normalize();

            return outvec;
        }



        public static Vector3 RandomVec3()
        {
            QUARAREN.ThreadSafeRandom rand = GameManager.rand;
            Vector3 outvec;
            // Same retry-and-normalize scheme as RandomVec2, with three components.
            do
            {
                float randomX = (float)rand.NextDouble() * 2 - 1;
                float randomY = (float)rand.NextDouble() * 2 - 1;
                float randomZ = (float)rand.NextDouble() * 2 - 1;
                outvec = new Vector3(randomX, randomY, randomZ);
            } while (outvec.LengthSquared() < .001f);

            outvec.Normalize();

            return outvec;
        }

        #endregion


        #region Helper functions

        /// <summary>
        /// Returns the rotation matrix that turns the source vector onto the target vector
        /// </summary>
        public static Matrix RotationMatrixBetweenVectors(this Vector3 source, Vector3 target)
        {
            // The thresholds and Acos treat source and target as unit length, so that dot is the
            // cosine of the angle between them.
            float dot = Vector3.Dot(source, target);
            if (dot > 0.9999f)
            {
                // Nearly parallel: no turn is needed, and the cross product would be too small to
                // give an axis.
                return Matrix.Identity;
            }
            else if (dot < -0.9999f)
            {
                // Nearly opposite: the cross product has no usable direction, so every axis is
                // negated, which sends source onto -source.
                return Matrix.CreateScale(-1);
            }
            else
            {
                // A NaN dot (from NaN components) falls through to the identity at the end.
                if (!float.IsNaN(dot))
                {
                    float angle = (float)Math.Acos((double)dot);

                    if (!float.IsNaN(angle))
                    {
                        // Turns about the normal of the plane that holds both vectors. Example:
                        // source (1,0,0) and target (0,1,0) give dot 0, angle π/2 and axis
                        // (0,0,1), and the matrix maps (1,0,0) to (0,1,0).
                        Vector3 axis = Vector3.Cross(source, target);
                        axis.Normalize();
                        return Matrix.CreateFromAxisAngle(axis, angle);
                    }

                }

                return Matrix.Identity;
            }

        }
        #endregion

        #region Direction kit

        /// <summary>
        /// Returns the direction as a vector
        /// </summary>
        public static Vector3 DirectionVector(Direction d)
        {
            // FORWARD is +Z and BACKWARD is -Z here.
            switch (d)
            {
                case Direction.UP: return new Vector3(0, 1, 0);
                case Direction.DOWN: return new Vector3(0, -1, 0);
                case Direction.LEFT: return new Vector3(-1, 0, 0);
                case Direction.RIGHT: return new Vector3(1, 0, 0);
                case Direction.FORWARD: return new Vector3(0, 0, 1);
                case Direction.BACKWARD: return new Vector3(0, 0, -1);
                default:
                    // An undefined Direction value fails the assert in debug builds; release
                    // builds get Vector3.Zero.
                    System.Diagnostics.Debug.Assert(false);
                    return Vector3.Zero;

            }
        }

        /// <summary>
        /// Returns the direction as a standard permutation matrix
        /// </summary>
        public static Matrix DirectionMatrix(Direction d)
        {
            // Arguments are M11..M44 row by row, and row vectors are multiplied on the left, so
            // row i is the image of axis i. UP is the identity and DOWN negates Y only; FORWARD
            // swaps rows 2 and 3, sending (x,y,z) to (x,z,y).
            switch (d)
            {
                case Direction.UP: return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
                case Direction.DOWN: return new Matrix(1, 0, 0, 0, 0, -1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
                case Direction.FORWARD: return new Matrix(1, 0, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 1);
                case Direction.BACKWARD: return new Matrix(1, 0, 0, 0, 0, 0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1);
                case Direction.RIGHT: return new Matrix(0, 0, 1, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1);
                case Direction.LEFT: return new Matrix(0, 0, -1, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1);
                default:
                    // Same debug assert; release builds get the identity.
                    System.Diagnostics.Debug.Assert(false);
                    return Matrix.Identity;
            }
        }

        #endregion





    }
    #endregion
}
