/*
 * Loads one level's graph from a JSON file under the streaming assets folder and turns its vertex
 * table into on-screen positions. Init starts the downloadFile coroutine, which reads the file,
 * parses it into _jsonData, builds the vertex list once and then raises Event_LevelInfoDownloaded.
 * LevelVertices and LevelScenario read _jsonData lazily, so they must not be used before that
 * event. The vertex list is rotated by a random multiple of 90 degrees and, on iPhone, scaled.
 * SaveNewPositions writes edited positions back into the same file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class GameLevelsParser : MonoBehaviour
{
    private int CountOfLevels;
	public int CountOfVertices;

	private JSONObject _jsonData;

	private string _localFilePath;

	public EventHandler Event_LevelInfoDownloaded;

	private List<VertexInfo> verticesList = new List<VertexInfo>();
	/// <summary>
	/// Parsed once and cached. The list is only rebuilt while it is empty, so a level with no
	/// vertices is parsed again on every access.
	/// </summary>
	public List<VertexInfo> LevelVertices{
		get{
			if(verticesList.Count == 0)
			{
				JSONObject vertices = _jsonData["vertices"];
				foreach(string key in vertices.keys)
				{
					JSONObject vertexInfo = vertices[key];
					VertexInfo vInfo;
					// Each vertex's ID is its JSON key, so the keys must be integer strings or
					// Int32.Parse throws.
					vInfo.ID = Int32.Parse(key);
					vInfo.position = QualitySetter.ApplyQuality(new Vector2(vertexInfo["x"].n, vertexInfo["y"].n));
					verticesList.Add(vInfo);
				}

				verticesList = CorrectPositions(verticesList);
			}
			return verticesList;
		}
	}

	/// <summary>
	/// Both corners start at zero, so the bounding box always contains the origin as well as every
	/// vertex.
	/// </summary>
	private List<VertexInfo> CorrectPositions(List<VertexInfo> vInfo)
	{
		Vector2 leftBottomPos = Vector2.zero;
		Vector2 rightTopPos = Vector2.zero;
		vInfo.ForEach(delegate(VertexInfo v) {
			if(leftBottomPos.x > v.position.x)
			{
				leftBottomPos.x = v.position.x;
			}
			if(leftBottomPos.y > v.position.y)
			{
				leftBottomPos.y = v.position.y;
			}
			if(rightTopPos.x < v.position.x)
			{
				rightTopPos.x = v.position.x;
			}
			if(rightTopPos.y < v.position.y)
			{
				rightTopPos.y = v.position.y;
			}
		});

		List<VertexInfo> rotated = new List<VertexInfo>();
		//rotation
		Vector2 boxSize = new Vector2(rightTopPos.x - leftBottomPos.x, rightTopPos.y - leftBottomPos.y);
		Vector2 boxCenter = leftBottomPos + boxSize/2.0f;
		// Random.Range with ints excludes the upper bound, giving 0 to 3 and so a turn of 0, 90,
		// 180 or 270 degrees.
		float angle = UnityEngine.Random.Range(0,4) * Mathf.Deg2Rad * 90.0f;
		for(int i = 0; i < vInfo.Count; i++)
		{
			// The start angle and the distance are both measured from the box centre, so the
			// layout turns about its centre.
			float b_inAngleInRad = Mathf.Atan2(vInfo[i].position.y - boxCenter.y, vInfo[i].position.x - boxCenter.x) + angle;
			float distanci_toVertice = Vector2.Distance(boxCenter, vInfo[i].position);
			// For a box from (0,0) to (4,2), the centre is (2,1). A vertex at (4,1) with a 90
			// degree turn keeps distance 2 and ends at (2,3).
			Vector2 newPos =  boxCenter + new Vector2(distanci_toVertice * Mathf.Cos(b_inAngleInRad), distanci_toVertice * Mathf.Sin(b_inAngleInRad));
			
			VertexInfo vI;
			vI.ID = vInfo[i].ID;
			vI.position = newPos;
			rotated.Add(vI);
		}

		// Measured again because a 90 or 270 degree turn swaps the box's width and height.
		leftBottomPos = Vector2.zero;
		rightTopPos = Vector2.zero;
		rotated.ForEach(delegate(VertexInfo v) {
			if(leftBottomPos.x > v.position.x)
			{
				leftBottomPos.x = v.position.x;
			}
			if(leftBottomPos.y > v.position.y)
			{
				leftBottomPos.y = v.position.y;
			}
			if(rightTopPos.x < v.position.x)
			{
				rightTopPos.x = v.position.x;
			}
			if(rightTopPos.y < v.position.y)
			{
				rightTopPos.y = v.position.y;
			}
		});

		if(QualitySetter.Is_iPhone())
		{
			Vector2 scale = new Vector2(1.0f, 1.0f);
			// The usable area is taken from the orthographic camera: half-height times aspect
			// times 1.5 across, half-height times 1.3 up.
			Vector2 possibleScreenSize = new Vector2(Camera.main.orthographicSize * Camera.main.aspect * 1.5f , Camera.main.orthographicSize * 1.3f);
			List<VertexInfo> scaled = new List<VertexInfo>();

			boxSize = new Vector2(rightTopPos.x - leftBottomPos.x, rightTopPos.y - leftBottomPos.y);
			scale = new Vector2( possibleScreenSize.x / boxSize.x, possibleScreenSize.y / boxSize.y);
			if(scale.x == 0.0f)scale.x = 1;
			if(scale.y == 0.0f)scale.y = 1;
			// Uses the smaller axis ratio so the layout fits both ways, kept between 1 and 2 so it
			// never shrinks. For example, an ortho size of 5 at aspect 1.5 gives an area of
			// (11.25, 6.5). A 5-by-5 box then gives ratios (2.25, 1.3), so k is 1.3.
			float k = Mathf.Clamp((scale.x < scale.y) ? scale.x : scale.y, 1.0f ,2.0f );
			for(int i = 0; i < rotated.Count; i++)
			{
				VertexInfo vI;
				vI.ID = rotated[i].ID;
				// Scaling is about the origin, not the box centre, and every vertex is lifted by
				// 0.1 on y.
				vI.position = new Vector2(rotated[i].position.x * k, rotated[i].position.y * k + 0.1f);
				scaled.Add(vI);			
			}
			return scaled;
		}

		return rotated;


	}

	/// <summary>
	/// Each Vector2 becomes a Vector3 with z set to 0, in the same order as LevelVertices.
	/// </summary>
	public List<Vector3> Positions()
	{
		List<Vector3> pos = new List<Vector3>();
		LevelVertices.ForEach(delegate(VertexInfo vInfo) {
			pos.Add(vInfo.position);
		});
		return pos;
	}

	private List<int> scenarioList = new  List<int>();
	public List<int> LevelScenario
	{
		get
		{
			if(scenarioList.Count == 0)
			{
				List<JSONObject> scenario = _jsonData["scenario"].list;
				scenario.ForEach(delegate(JSONObject j) {
					scenarioList.Add((int)j.n);
				});
			}
			return scenarioList;
		}
	}

	public JSONObject JSONData{get{return _jsonData;}}
	// Use this for initialization
	void Start () {

		
	}


    void OnDestroy()
    {
        StopAllCoroutines();
    }



	public void Init(int currentLevelID)
	{
			_localFilePath = Path.Combine(Application.streamingAssetsPath, "CharmedGraphs/Level" + currentLevelID + ".json");
			StartCoroutine(downloadFile());		
	}

    IEnumerator downloadFile()
    {

		if (!_localFilePath.Contains("://"))
			_localFilePath = "File://" + _localFilePath;


		WWW myW = new WWW(_localFilePath);

        yield return myW;
        string jsonString = myW.text;
        _jsonData = new JSONObject(jsonString);
		// Reading LevelVertices here runs the one-time rotation and scaling before listeners are
		// told the level is ready.
		CountOfVertices = LevelVertices.Count;



        if (Event_LevelInfoDownloaded != null)
        {
            Event_LevelInfoDownloaded(this, new EventArgs());
        }
    }

	public int GraphId(int levelID)
	{		
		// Reads the graph id from the loaded JSON, so it needs downloadFile to have finished.
		return (int)_jsonData["id"].n;
	}

	public void SaveNewPositions(List<VertexInfo> newVertices, int levelID)
	{
		JSONObject verticesInfoJSON = new JSONObject();
		foreach(VertexInfo vInfo in newVertices)
		{
			JSONObject vertexJSON = new JSONObject();
			vertexJSON.AddField("x", vInfo.position.x);
			vertexJSON.AddField("y", vInfo.position.y);

			verticesInfoJSON.AddField(vInfo.ID.ToString(), vertexJSON);
		}
		_jsonData["vertices"] = verticesInfoJSON;
		Debug.Log(_jsonData.Print(true));
		string filePath = _localFilePath.StartsWith("File://") ? _localFilePath.Substring("File://".Length) : _localFilePath;
		File.WriteAllText(filePath, JSONData.Print(true));
	}

	

}
