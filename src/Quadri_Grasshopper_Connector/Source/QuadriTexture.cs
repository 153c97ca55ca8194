/*
 * Builds an image-textured square for export. The constructor makes a texture with four corner
 * coordinates and a two-triangle TIN surface from a Rhino rectangle converted with UnitConverter.
 * The Feature's geometry is set only by InstantiateFeature. That call succeeds only after
 * SetTextureUri has given the texture a non-empty URI, so the URI must be set first.
 */
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriTexture : QuadriObjectCommon
    {
        public string ImagePath { get; private set; } = "";
        public string TextureName { get; private set; } = "Texture 1";
        public NDAPI_TinSurface TextureTinSurface { get; private set; }
        public Texture Texture { get; private set; }

        public QuadriTexture(string imagePath, double scale, Rectangle3d rectangle, Vector3d upDirection)
        {
            ImagePath = imagePath;
            Texture = CreateTexture(scale, rectangle);
            TextureTinSurface = CreateSurfaceSquare(rectangle);
            QuadriType = QuadriType.TEXTURE;
            this.Name = QuadriType.ToString();
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }

        public bool InstantiateFeature(out string error)
        {
            error = "";
            // Fails with an error message while the URI is null or empty; on success the texture
            // is attached to the TIN and the TIN becomes the Feature's Geometry.
            if(NTCFeature != null && !string.IsNullOrEmpty(Texture.Uri))
            {
                TextureTinSurface.Texture = Texture;
                NTCFeature.Geometry = TextureTinSurface;
                return true;
            }
            error = "Could not set texture on surface.";
            return false;
        }

        public bool SetTextureUri(string uri)
        {
            if (Texture != null)
            {
                Texture.Uri = uri;
                return true;
            }
            return false;
        }

        private Texture CreateTexture(double scale, Rectangle3d rectangle)
        {
            // No repeat in either direction and the same scale on both axes; the coordinates (0,0)
            // to (0,1) are added in the same order as the vertex list, corner0 to corner3.
            var texture = new Texture()
            {
                RepeatS = false,
                RepeatT = false,
                ScaleX = scale,
                ScaleY = scale,
            };
            texture.AddCoordinate(0, 0);
            texture.AddCoordinate(1, 0);
            texture.AddCoordinate(1, 1);
            texture.AddCoordinate(0, 1);
            return texture;
        }

        private NDAPI_TinSurface CreateSurfaceSquare(Rectangle3d rectangle)
        {
            Point3d inputCorner0 = rectangle.Corner(0);
            Point3d inputCorner1 = rectangle.Corner(1);
            Point3d inputCorner2 = rectangle.Corner(2);
            Point3d inputCorner3 = rectangle.Corner(3);

            // Each corner goes through ConvertPointToMeter with the current Rhino unit system.
            var corner0 = UnitConverter.ConvertPointToMeter(inputCorner0, UnitConverter.GetCurrentUnitSystem());
            var corner1 = UnitConverter.ConvertPointToMeter(inputCorner1, UnitConverter.GetCurrentUnitSystem());
            var corner2 = UnitConverter.ConvertPointToMeter(inputCorner2, UnitConverter.GetCurrentUnitSystem());
            var corner3 = UnitConverter.ConvertPointToMeter(inputCorner3, UnitConverter.GetCurrentUnitSystem());

            var vertexList = new List<NDAPI_Point>()
            {
                corner0,
                corner1,
                corner2,
                corner3
            };
            // The two triangles (1,2,0) and (0,2,3) share the diagonal from corner0 to corner2 and
            // together cover the rectangle.
            var indexList = new List<uint>()
            {
                1, 2, 0,
                0, 2, 3
            };

            // The outer ring starts and ends at corner2, so it is closed, and visits the corners
            // in the order 2, 1, 0, 3.
            var lineString = new NDAPI_LineString() { Points = new List<NDAPI_Point> { corner2, corner1, corner0, corner3, corner2 } };
            var boundedSurface = new NDAPI_BoundedSurface() { OuterRing = lineString };
            var tinSurface = new NDAPI_TinSurface
            {
                Boundary = boundedSurface,
                Indexes = indexList,
                Vertexes = vertexList
            };
            return tinSurface;
        }
    }

}
