/*
 * Stores one choice from each of eleven Uber enums, plus a vertex-lighting flag, and turns those
 * choices into three forms. The first is a Features value made by OR-ing the choices, the second
 * is a comma-separated code string and the third is a technique name. Both string methods share
 * one static StringBuilder, and each clears it before building. Neither string nor Features
 * includes vertexLighting.
 */
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class UberDefinition
    {
        public bool vertexLighting;

        public Uber.DirDiffuse dirDiffuse;
        public Uber.DirSpecular dirSpecular;
        public Uber.AmbDiffuse ambDiffuse;
        public Uber.AmbSpecular ambSpecular;

        public Uber.Albedo albedo;
        public Uber.Emissive emissive;
        public Uber.Normal normal;
        public Uber.Specular specular;
        public Uber.Gloss gloss;
        public Uber.Occlusion occlusion;

        public Uber.Fog fog;

        public Uber.Features Features
        {
            get
            {
                // Each enum is cast to int and OR-ed in, so the result treats the members of every
                // enum as bits of one combined Features value.
                return (Uber.Features)((int)dirDiffuse | (int)dirSpecular | (int)ambDiffuse | (int)ambSpecular |
                                       (int)albedo | (int)emissive | (int)normal | (int)specular | (int)gloss | (int)occlusion |
                                       (int)fog);
            }
        }

        /// <summary>
        /// This builder is shared by ToCode and ToName across all instances, so its contents are
        /// only valid until the next call to either method.
        /// </summary>
        static StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Enum fields format as their member names. With the constructor defaults, the string
        /// begins "ALVATEC_PS_20, DIR_DIFF_LAMBERT, DIR_SPEC_BLINN, …" and ends "FOG_LINEAR,
        /// DEBUG_OFF".
        /// </summary>
        public string ToCode()
        {
            sb.Clear();

            sb.Append("ALVATEC_PS_20, ");
            sb.AppendFormat("{0}, ", dirDiffuse);
            sb.AppendFormat("{0}, ", dirSpecular);
            sb.AppendFormat("{0}, ", ambDiffuse);
            sb.AppendFormat("{0}, ", ambSpecular);
            sb.AppendFormat("{0}, ", albedo);
            sb.AppendFormat("{0}, ", emissive);
            sb.AppendFormat("{0}, ", normal);
            sb.AppendFormat("{0}, ", specular);
            sb.AppendFormat("{0}, ", gloss);
            sb.AppendFormat("{0}, ", occlusion);
            sb.AppendFormat("{0}, ", fog);
            sb.Append(Uber.Debug.DEBUG_OFF);

            return sb.ToString();
        }

        /// <summary>
        /// Joins the same ten choices with "__". Fog is appended last with no separator, so the
        /// defaults give "technique_DIR_DIFF_LAMBERT__…__OCCLU_OFF__FOG_LINEAR" with no trailing
        /// underscores.
        /// </summary>
        public string ToName()
        {
            sb.Clear();

            sb.Append("technique_");
            sb.AppendFormat("{0}__", dirDiffuse);
            sb.AppendFormat("{0}__", dirSpecular);
            sb.AppendFormat("{0}__", ambDiffuse);
            sb.AppendFormat("{0}__", ambSpecular);
            sb.AppendFormat("{0}__", albedo);
            sb.AppendFormat("{0}__", emissive);
            sb.AppendFormat("{0}__", normal);
            sb.AppendFormat("{0}__", specular);
            sb.AppendFormat("{0}__", gloss);
            sb.AppendFormat("{0}__", occlusion);
            sb.Append(fog);

            return sb.ToString();
        }

        /// <summary>
        /// Sets a default selection: Lambert diffuse, Blinn specular, hemispheric ambient diffuse,
        /// color albedo and gloss, face normals, linear fog, and the remaining stages off.
        /// </summary>
        public UberDefinition()
        {
            vertexLighting = true;

            dirDiffuse = Uber.DirDiffuse.DIR_DIFF_LAMBERT;
            dirSpecular = Uber.DirSpecular.DIR_SPEC_BLINN;
            ambDiffuse = Uber.AmbDiffuse.AMB_DIFF_HEMI;
            ambSpecular = Uber.AmbSpecular.AMB_SPEC_OFF;
            albedo = Uber.Albedo.ALBEDO_COL;
            emissive = Uber.Emissive.EMISS_OFF;
            normal = Uber.Normal.NORMAL_FACE;
            specular = Uber.Specular.SPEC_OFF;
            gloss = Uber.Gloss.GLOSS_COL;
            occlusion = Uber.Occlusion.OCCLU_OFF;

            fog = Uber.Fog.FOG_LINEAR;
        }
    }
}
